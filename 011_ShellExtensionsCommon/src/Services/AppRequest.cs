/*
 * Gives the shell handlers one object that answers every IWcfHost call. Each call builds a fresh
 * WcfClient from the provider's PipeName and the sync-process check, then forwards the call to it.
 * These short-lived clients are cheap, because WcfClient keeps its channel factory and channel in
 * static fields; consecutive calls therefore reuse one connection while it stays usable. Results
 * carry the WcfClient fallbacks: false, an empty string or seven false flags when the process is
 * stopped or the call fails.
 */
namespace ShellExtensions.Common.Services
{
    public class AppRequest : IAppRequest, IWcfHost
    {
        private readonly IResourcesProvider _resourcesProvider;
        private readonly ISyncProcess _syncProcess;

        public AppRequest(IResourcesProvider resourcesProvider,ISyncProcess syncProcess)
        {
            _resourcesProvider = resourcesProvider;
            _syncProcess = syncProcess;
        }

        /// <summary>
        /// Each bool query yields false when the sync process is not running or the remote call
        /// throws, which the overlay handlers treat as no overlay.
        /// </summary>
        public bool CanShowToSyncIcon(string path)
        {
            return CreateWcfClient().CanShowToSyncIcon(path);
        }

        public bool CanShowToSyncIconForCrypt(string path)
        {
            return CreateWcfClient().CanShowToSyncIconForCrypt(path);
        }

        public bool CanShowInSyncIcon(string path)
        {
            return CreateWcfClient().CanShowInSyncIcon(path);
        }

        public bool CanShowInSyncIconForCrypt(string path)
        {
            return CreateWcfClient().CanShowInSyncIconForCrypt(path);
        }

        public bool CanShowFailedIcon(string path)
        {
            return CreateWcfClient().CanShowFailedIcon(path); ;
        }

        public bool CanShowFailedIconForCrypt(string path)
        {
            return CreateWcfClient().CanShowFailedIconForCrypt(path);
        }

        /// <summary>
        /// When the process is stopped nothing is sent; otherwise the call returns once the one-way
        /// message is handed off.
        /// </summary>
        public void OpenEditShare(string path)
        {
            CreateWcfClient().OpenEditShare(path);
        }

        public void OpenCreateShare(string path)
        {
            CreateWcfClient().OpenCreateShare(path);
        }

        public void RemoveShare(string path)
        {
            CreateWcfClient().RemoveShare(path);
        }

        public void SendShareLinkViaEmail(string path)
        {
            CreateWcfClient().SendShareLinkViaEmail(path);
        }

        public void CopyShareLinkToClipboard(string path)
        {
            CreateWcfClient().CopyShareLinkToClipboard(path);
        }

        public void OpenShareInWebBrowser(string path)
        {
            CreateWcfClient().OpenShareInWebBrowser(path);
        }

        public void OpenSendMailDialog(string path)
        {
            CreateWcfClient().OpenSendMailDialog(path);
        }

        /// <summary>
        /// Returns an empty string when nothing could be asked or the call failed.
        /// </summary>
        public string GetCopyDestination(string path)
        {
            return CreateWcfClient().GetCopyDestination(path);
        }

        public void CreateCryptContainer(string folderPath)
        {
            CreateWcfClient().CreateCryptContainer(folderPath);
        }
        

        public void OpenSettings()
        {
            CreateWcfClient().OpenSettings();
        }

        public void AddMultifolder(string folderPath)
        {
            CreateWcfClient().AddMultifolder(folderPath);
        }

        public void RemoveMultifolder(string selectedPath)
        {
            CreateWcfClient().RemoveMultifolder(selectedPath);
        }

        /// <summary>
        /// Returns seven false flags when the process is stopped or the call fails, matching what
        /// ContextMenuEntry reads.
        /// </summary>
        public bool[] CanShowMenu(string[] selectedPaths, string folderPath)
        {
            return CreateWcfClient().CanShowMenu(selectedPaths,folderPath);
        }

        /// <summary>
        /// Returns at once; the destination lookup and the copy run on a background task inside
        /// WcfClient.
        /// </summary>
        public void CopyToSyncFolder(string path)
        {
            CreateWcfClient().CopyToSyncFolder(path); ;
        }

        /// <summary>
        /// A new client per call keeps no state here; reuse comes from the static fields of
        /// WcfClient.
        /// </summary>
        private WcfClient CreateWcfClient()
        {
            return new WcfClient(_resourcesProvider.PipeName,_syncProcess);
        }
    }
}
