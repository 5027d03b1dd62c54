/*
 * Decides whether one path is excluded from sync while team folder sync is on. It first checks a
 * fixed blacklist and then looks at the member's place in the tree and its rights. Each rule is
 * built for a single path and member, and it creates its own blacklist and path analyzer from the
 * current user, so rules share no state.
 */
using Common.DB.Models.BaseModels;
using Common.UserManagement;
using Sync.Synchronization;
using static System.IO.Path;

namespace Sync.Services
{
    public class ActiveTeamFolderPathExclusionRule : IPathExclusionRule
    {
        private readonly IExclusionBlacklist _exclusionBlacklist;
        private readonly IExclusionPathAnalyzer _exclusionPathAnalyzer;
        private readonly IReadonlyBaseMember _member;
        private readonly string _path;

        public ActiveTeamFolderPathExclusionRule(string path, IReadonlyBaseMember member, InMemoryUser currentInMemoryUser)
        {
            _path = path;
            _member = member;
            _exclusionBlacklist = new ExclusionBlacklist(currentInMemoryUser);
            _exclusionPathAnalyzer = new ExclusionPathAnalyzer(currentInMemoryUser);
        }

        /// <summary>
        /// A blacklisted path is excluded without looking at the member; otherwise any one of the
        /// root, users or app-data, or no-rights account checks is enough to exclude it.
        /// </summary>
        public bool IsExcluded()
        {
            if (IsExcludedByCertainPath(_path))
            {
                return true;
            }

            return IsRoot() || IsUsersFolderOrAppDataFolder() || IsInaccessibleOtherUserAccount();
        }

       

        /// <summary>
        /// A member without a parent is the tree root, and IsExcluded then always returns true.
        /// </summary>
        private bool IsRoot()
        {
            return !_member.HasParent;
        }

        private bool IsUsersFolderOrAppDataFolder()
        {
            // The name "users" only counts for a direct child of the root, while ".appdata" is
            // excluded at any depth.
            var rootChildWithHiddenUserAccess = _exclusionPathAnalyzer.IsRootChild(_path) && (_member.Name == "users");

            var appDataFolder = _member.Name == ".appdata";

            return rootChildWithHiddenUserAccess || appDataFolder;
        }

        private bool IsInaccessibleOtherUserAccount()
        {
            // An account folder is excluded only when the member grants neither read nor write;
            // either right alone keeps it in sync.
            return _exclusionPathAnalyzer.IsOtherUserAccount(_path) && IsExcludedByRights(_member);
        }

        private bool IsExcludedByCertainPath(string path)
        {
            return _exclusionBlacklist.IsExcludedByCertainPath(path);
        }

        private static bool IsExcludedByRights(IReadonlyBaseMember member)
        {
            return !member.Readable && !member.Writable;
        }
    }
}
