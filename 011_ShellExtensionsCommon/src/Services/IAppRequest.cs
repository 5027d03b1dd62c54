namespace ShellExtensions.Common.Services
{
    /// <summary>
    /// What the overlay and menu extensions ask of the running app: the overlay checks, the menu
    /// flags and the actions behind the menu entries.
    /// </summary>
    public interface IAppRequest
    {
        bool CanShowToSyncIcon(string path);
        bool CanShowToSyncIconForCrypt(string path);
        bool CanShowInSyncIcon(string path);
        bool CanShowInSyncIconForCrypt(string path);
        bool CanShowFailedIcon(string path);
        bool CanShowFailedIconForCrypt(string path);
        void OpenEditShare(string path);
        void OpenCreateShare(string path);
        void RemoveShare(string path);
        void SendShareLinkViaEmail(string path);
        void CopyShareLinkToClipboard(string path);
        void OpenShareInWebBrowser(string path);
        void CreateCryptContainer(string folderPath);
        void OpenSettings();
        void AddMultifolder(string folderPath);
        void RemoveMultifolder(string selectedPath);
        bool[] CanShowMenu(string[] selectedPaths, string folderPath);
        void CopyToSyncFolder(string path);
    }
}
