/*
 * Decides exclusion by asking the rule factory for a rule built from the path, the member and the
 * cached current user, then returning that rule's verdict. A new rule is created on every call.
 */
using Sync.Synchronization;
using Common.DB.Models.BaseModels;
using Common.UserManagement;

namespace Sync.Services
{
    public class FenbeNixExcludedPathChecker : IExcludedPathChecker
    {
        private readonly IUserCache _userCache;
        private readonly IPathExclusionRuleFactory _pathExclusionRuleFactory;

        public FenbeNixExcludedPathChecker(IUserCache userCache, IPathExclusionRuleFactory pathExclusionRuleFactory)
        {
            _userCache = userCache;
            _pathExclusionRuleFactory = pathExclusionRuleFactory;
        }

        public bool PathIsExcluded(IReadonlyBaseMember member, string path)
        {
            var currentUser = _userCache.GetCurrentUser();

            // While no current user is cached, nothing is excluded.
            if (currentUser == null)
            {
                return false;
            }

            var exclusionRule = _pathExclusionRuleFactory.GetExclusionStrategy(path, member, currentUser);
            return exclusionRule.IsExcluded();
        }
    }
}
