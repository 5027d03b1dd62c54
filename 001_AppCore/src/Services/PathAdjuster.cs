using Common.Services.AppService;

namespace App.Core.Services
{
    public class PathAdjuster : IPathAdjuster
    {
        private readonly IAppService _appService;

        public PathAdjuster(IAppService appService)
        {
            _appService = appService;
        }

        /// <summary>
        /// Rebases a path from under the old sync folder name onto the new sync folder path.
        /// Example: "C:\X\Sync\a\b" with the name "Sync" and new path "D:\Y" gives "D:\Y\a\b". The
        /// first occurrence of the name is used. If the name is absent, the index is -1 and the
        /// substring starts at Length - 1.
        /// </summary>
        public string GetPathForNewFolder(string currentPath, string newSyncFolderPath)
        {
            var currentSyncFolderName = _appService.SyncFolderName;

            string indexedPath = currentPath;

            var indexOfSyncFolderName = indexedPath.IndexOf(currentSyncFolderName);
            var toBeReplacedPath = currentPath.Substring(indexOfSyncFolderName + currentSyncFolderName.Length);

            var adjustedPath = newSyncFolderPath + toBeReplacedPath;
            return adjustedPath;
        }
    }
}
