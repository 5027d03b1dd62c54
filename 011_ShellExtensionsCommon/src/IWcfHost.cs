/*
 * Service contract between the shell extension and the sync application. WcfClient calls it
 * through a channel, and AppRequest exposes the same members locally. Queries return plain bools
 * for overlay decisions or a flag array for the menu; actions take the path to act on.
 */
using System.ServiceModel;

namespace ShellExtensions.Common
{

    [ServiceContract]
    public interface IWcfHost
    {

        [OperationContract]
        bool CanShowToSyncIcon(string path);

        [OperationContract]
        bool CanShowToSyncIconForCrypt(string path);

        [OperationContract]
        bool CanShowInSyncIcon(string path);

        [OperationContract]
        bool CanShowInSyncIconForCrypt(string path);

        [OperationContract]
        bool CanShowFailedIcon(string path);

        [OperationContract]
        bool CanShowFailedIconForCrypt(string path);

        /// <summary>
        /// One-way: the caller does not wait for the host to finish and gets no fault back.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void OpenEditShare(string path);

        [OperationContract(IsOneWay = true)]
        void OpenCreateShare(string path);

        [OperationContract(IsOneWay = true)]
        void RemoveShare(string path);

        [OperationContract(IsOneWay = true)]
        void SendShareLinkViaEmail(string path);

        [OperationContract(IsOneWay = true)]
        void CopyShareLinkToClipboard(string path);

        [OperationContract(IsOneWay = true)]
        void OpenShareInWebBrowser(string path);

        [OperationContract(IsOneWay = true)]
        void OpenSendMailDialog(string path);

        [OperationContract]
        string GetCopyDestination(string path);

        /// <summary>
        /// Request-reply even though it returns void, so the caller waits until the host completes.
        /// </summary>
        [OperationContract]
        void CreateCryptContainer(string folderPath);

        [OperationContract]
        void OpenSettings();

        // multifolder
        [OperationContract]
        void AddMultifolder(string folderPath);

        [OperationContract]
        void RemoveMultifolder(string selectedPath);

        // shellmenu
        [OperationContract]
        bool[] CanShowMenu(string[] selectedPaths, string folderPath);

        /// <summary>
        /// Carries no OperationContract attribute, so it is not a service operation. WcfClient
        /// implements it locally with GetCopyDestination and a local copy.
        /// </summary>
        void CopyToSyncFolder(string path);
    }
}
