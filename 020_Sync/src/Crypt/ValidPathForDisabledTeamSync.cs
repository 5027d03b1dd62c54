/*
 * Accepts a path for a crypt container only if it lies inside the initialized sync folder and not
 * inside its downloads folder.
 */
using System.IO;
using Sync.Persistence;
using Sync.Synchronization.Crypt;

namespace Sync.Crypt
{
    public class ValidPathForDisabledTeamSync : IValidPathStrategy
    {
        private readonly ISyncDataStore _syncDataStore;

        public ValidPathForDisabledTeamSync(ISyncDataStore syncDataStore)
        {
            _syncDataStore = syncDataStore;
        }

        public string PathToValidate { private get; init; }

        public bool PathIsValid()
        {
            if (!_syncDataStore.SyncFolder.IsInitialized())
            {
                return false;
            }

            // Each path gets exactly one trailing separator and is lowercased, so the prefix test
            // ignores case and C:\Sync2 does not count as inside C:\Sync. A path equal to the
            // downloads folder fails.
            var syncFolder = EnsureTrailingSlash(_syncDataStore.SyncFolder.SyncFolderPath).ToLower();
            var parentPath = EnsureTrailingSlash(PathToValidate).ToLower();
            var downloadsFolder = EnsureTrailingSlash(_syncDataStore.SyncFolder.DownloadsFolderPath).ToLower();
            return !parentPath.StartsWith(downloadsFolder)
                   && parentPath.StartsWith(syncFolder);
        }

        private static string EnsureTrailingSlash(string parentFolderPath)
        {
            return parentFolderPath.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
        }
    }
}
