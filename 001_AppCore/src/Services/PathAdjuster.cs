using System.IO;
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
        /// first folder of that whole name is used, so in "C:\My Sync\Sync\a" it is "Sync", not "My
        /// Sync". If the name is absent, the substring starts at the name's length.
        /// </summary>
        public string GetPathForNewFolder(string currentPath, string newSyncFolderPath)
        {
            var currentSyncFolderName = _appService.SyncFolderName;

            string indexedPath = currentPath;

            var indexOfSyncFolderName = (indexedPath + Path.DirectorySeparatorChar)
                .IndexOf(Path.DirectorySeparatorChar + currentSyncFolderName + Path.DirectorySeparatorChar) + 1;
            var toBeReplacedPath = currentPath.Substring(indexOfSyncFolderName + currentSyncFolderName.Length);

            var adjustedPath = newSyncFolderPath + toBeReplacedPath;
            return adjustedPath;
        }
    }
}
