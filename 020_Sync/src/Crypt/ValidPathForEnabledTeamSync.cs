/*
 * Accepts a path for a crypt container only in the main sync store, and only inside the user's
 * current alias folder or inside a team folder. Team folders are the local root's children that
 * have a Pid and are both readable and writable. Each is located by its name under the user's team
 * folder root.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Common.DB.Models;
using Common.UserManagement;
using Sync.Persistence;
using Sync.Synchronization.Crypt;

namespace Sync.Crypt
{
    public class ValidPathForEnabledTeamSync : IValidPathStrategy
    {
        private readonly ISyncDataStore _syncDataStore;

        public ValidPathForEnabledTeamSync(ISyncDataStore syncDataStore)
        {
            _syncDataStore = syncDataStore;
        }

        public InMemoryUser InMemoryUser { get; init; }
        public string PathToValidate { get; init; }

        public bool PathIsValid()
        {
            if (!_syncDataStore.IsMainSync)
            {
                return false;
            }

            // All compared paths are lowercased with one trailing separator, so matching ignores
            // case and a sibling folder that shares a name prefix does not match.
            var currentAliasPath = EnsureTrailingSlash(InMemoryUser.CurrentAliasFolderPath).ToLower();
            IEnumerable<string> teamFolderPathsWithTrailingSlash = GetTeamFolderPaths();
            var parentPath = EnsureTrailingSlash(PathToValidate).ToLower();

            // The Where and Select over the root's children run only when the alias test fails,
            // because of the short-circuit.
            return CurrentPathIsInCurrentAlias(parentPath, currentAliasPath) ||
                   CurrentPathIsInAnyTeamFolder(parentPath, teamFolderPathsWithTrailingSlash);
        }

        private IEnumerable<string> GetTeamFolderPaths()
        {
            var localRoot = _syncDataStore.GetLocalRoot();
            return _syncDataStore.GetLocalChildrenById(localRoot.Id)
                .Where(IsValidTeamFolder)
                .Select(GetTeamFolderPath);
        }

        private string GetTeamFolderPath(IReadonlyLocalMember localMember) => EnsureTrailingSlash(Path.Combine(InMemoryUser.TeamFolderRootPath, localMember.Name).ToLower());

        private static bool IsValidTeamFolder(IReadonlyLocalMember localMember)
        {
            // Children without a Pid, or lacking either read or write access, are not treated as
            // team folders.
            return localMember.Pid != null && localMember.Readable && localMember.Writable;
        }

        private static string EnsureTrailingSlash(string path) => path.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;

        private bool CurrentPathIsInCurrentAlias(string parentPath, string currentAliasPath)
        {
            return parentPath.StartsWith(currentAliasPath);
        }

        private static bool CurrentPathIsInAnyTeamFolder(string parentPath, IEnumerable<string> teamPathsWithTrailingSlash)
        {
            return teamPathsWithTrailingSlash.Any(parentPath.StartsWith);
        }
    }
}
