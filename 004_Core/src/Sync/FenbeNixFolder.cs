/*
 * Resolves the sync folder from the current user in the user cache, reading the cache again on
 * every access instead of storing the path. When no user is logged in, SyncFolderPath is an empty
 * string and Exists and IsInitialized return false.
 */
using System.IO;
using Common.Adapter;
using Common.UserManagement;

namespace Core.Sync
{
    public class FenbeNixFolder : ISyncFolder
    {
        private readonly IUserCache _userCache;
        private readonly IDirectory _directory;

        public FenbeNixFolder(IUserCache userCache, IDirectory directory)
        {
            _userCache = userCache;
            _directory = directory;
        }
        
        public string SyncFolderPath => GetSyncPath();

        /// <summary>
        /// With no user, this combines an empty string with ".cache" and yields the relative path
        /// ".cache".
        /// </summary>
        public string DownloadsFolderPath => Path.Combine(SyncFolderPath, ".cache");

        public bool Exists()
        {
            if (!_userCache.TryGetCurrentUser(out var user))
            {
                return false;
            }
            return _directory.Exists(user.SyncFolderPath);
        }

        public bool IsInitialized()
        {
            if (!_userCache.TryGetCurrentUser(out var user))
            {
                return false;
            }
            return !string.IsNullOrEmpty(user.SyncFolderPath);
        }

        /// <summary>
        /// An ordinal, case-sensitive comparison with no normalisation, so a trailing separator or
        /// different casing does not match.
        /// </summary>
        public bool IsRoot(string path)
        {
            return SyncFolderPath.Equals(path);
        }

        private string GetSyncPath()
        {
            if (_userCache.TryGetCurrentUser(out var user))
            {
                return user.SyncFolderPath;
            }

            return string.Empty;
        }
    }
}
