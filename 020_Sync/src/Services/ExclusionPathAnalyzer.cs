/*
 * Classifies a path, given in either remote '/' form or local separator form, by its position
 * relative to the current user's folders. Each public check tests both forms and succeeds if
 * either one matches, so callers need not say which kind of path they hold.
 */
using System.IO;
using Common.UserManagement;
using Sync.Synchronization;

namespace Sync.Services
{
    public class ExclusionPathAnalyzer : IExclusionPathAnalyzer
    {
        private readonly InMemoryUser _currentInMemoryUser;

        public ExclusionPathAnalyzer(InMemoryUser currentInMemoryUser)
        {
            _currentInMemoryUser = currentInMemoryUser;
        }

        public bool IsRootChild(string path)
        {
            return IsApiRootChild(path) || IsLocalRootChild(path);
        }

        public bool IsOtherUserAccount(string path)
        {
            return IsOtherUserAccountFolderLocally(path) || IsOtherUserAccountFolderOnApi(path);
        }

        /// <summary>
        /// After a trailing '/' is trimmed, a path with exactly three segments whose middle one is
        /// "users", such as "root/users/x", counts as an account folder.
        /// </summary>
        private static bool IsOtherUserAccountFolderOnApi(string path)
        {
            path = EnsureNoTrailingApiSlash(path);
            var pathSplit = path.Split('/');
            var lastIndex = pathSplit.Length - 1;
            return pathSplit.Length == 3 && pathSplit[lastIndex - 1] == "users";
        }

        /// <summary>
        /// Exactly two segments after trimming, for example "root/users", marks a direct child of
        /// the root.
        /// </summary>
        private static bool IsApiRootChild(string path)
        {
            path = EnsureNoTrailingApiSlash(path);
            return path.Split('/').Length == 2;
        }

        private bool IsOtherUserAccountFolderLocally(string path)
        {
            path = EnsureNoTrailingLocalSlash(path);
            var localPathSplit = path.Split(Path.DirectorySeparatorChar);
            var pathSplit = _currentInMemoryUser.CurrentAliasFolderPath.Split(Path.DirectorySeparatorChar);
            var lastIndex = pathSplit.Length - 1;
            
            if(localPathSplit.Length != lastIndex + 1)
            {
                return false;
            }

            var userFolderOnApi = pathSplit[lastIndex - 1];
            var userFolderLocal = localPathSplit[lastIndex - 1];
            
            return userFolderOnApi == userFolderLocal;
        }

        /// <summary>
        /// A local root child has exactly one more segment than the sync folder path and starts
        /// with that path as a plain string prefix.
        /// </summary>
        private bool IsLocalRootChild(string path)
        {
            path = EnsureNoTrailingLocalSlash(path);
            var pathSplit = path.Split(Path.DirectorySeparatorChar);
            var syncFolderPath = _currentInMemoryUser.SyncFolderPath.Split(Path.DirectorySeparatorChar);

            return pathSplit.Length == syncFolderPath.Length + 1
                   && path.StartsWith(_currentInMemoryUser.SyncFolderPath);
        }

        private static string EnsureNoTrailingLocalSlash(string localPath)
        {
            return localPath.TrimEnd(Path.DirectorySeparatorChar);
        }

        private static string EnsureNoTrailingApiSlash(string apiPath)
        {
            return apiPath.TrimEnd('/');
        }
    }
}
