/*
 * Picks the exclusion rule from the user's team folder sync setting. When the setting is off, only
 * the two fixed ".fenbenix" paths are excluded. When it is on, the rule also excludes the root,
 * the users folder, app-data folders and account folders that grant no rights.
 */
using Common.DB.Models.BaseModels;
using Common.UserManagement;
using Sync.Synchronization;

namespace Sync.Services
{
    public class PathExclusionRuleFactory : IPathExclusionRuleFactory
    {
        /// <summary>
        /// Returns a new rule object on every call, bound to this path, member and user.
        /// </summary>
        public IPathExclusionRule GetExclusionStrategy(string path, IReadonlyBaseMember member, InMemoryUser currentInMemoryUser)
        {
            if (!currentInMemoryUser.IsTeamFolderSyncEnabled)
            {
                return GetPathIsExcludedForInactiveTeamFolder(path, currentInMemoryUser);
            }

            return GetPathIsExcludedForActiveTeamFolder(path, member, currentInMemoryUser);
        }

        private IPathExclusionRule GetPathIsExcludedForActiveTeamFolder(string path,
            IReadonlyBaseMember member, InMemoryUser currentInMemoryUser)
        {
            return new ActiveTeamFolderPathExclusionRule(path, member, currentInMemoryUser);
        }

        private IPathExclusionRule GetPathIsExcludedForInactiveTeamFolder(string path, InMemoryUser currentInMemoryUser)
        {
            return new InactiveTeamFolderPathExclusionRule(path, currentInMemoryUser);
        }
    }
}
