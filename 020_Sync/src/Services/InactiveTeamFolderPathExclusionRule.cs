/*
 * While team folder sync is off, a path is excluded only when it exactly equals the local
 * ".fenbenix" folder under the user's alias folder or the remote path
 * "root/users/<alias>/.fenbenix". The member is never consulted.
 */
using System.Collections.Generic;
using System.IO;
using Common.UserManagement;
using Sync.Synchronization;

namespace Sync.Services
{
    public class InactiveTeamFolderPathExclusionRule : IPathExclusionRule
    {
        private readonly InMemoryUser _currentInMemoryUser;
        private readonly string _path;

        public InactiveTeamFolderPathExclusionRule(string path, InMemoryUser currentInMemoryUser)
        {
            _path = path;
            _currentInMemoryUser = currentInMemoryUser;
        }

        public bool IsExcluded()
        {
            return IsExcludedByPath(_path);
        }

        private bool IsExcludedByPath(string path)
        {
            // The list is rebuilt on each call and matched exactly. Unlike the blacklist used by
            // the active rule, a trailing delimiter here prevents a match.
            return new List<string>
            {
                GetExcludedLocalPath(_currentInMemoryUser.CurrentAliasFolderPath),
                GetExcludedApiPath(_currentInMemoryUser.Alias)
            }.Contains(path);
        }

        private static string GetExcludedLocalPath(string aliasFolderPath)
        {
            return Path.Combine(aliasFolderPath, ".fenbenix");
        }

        private static string GetExcludedApiPath(string alias)
        {
            return $"root/users/{alias}/.fenbenix";
        }
    }
}
