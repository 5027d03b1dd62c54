/*
 * Picks the rule that decides whether a crypt container may be created at a folder path. Each call
 * returns a new strategy that carries the path and, for team sync, the current user.
 */
using Common.UserManagement;
using Sync.MultifolderInterfaces;
using Sync.Persistence;
using Sync.Synchronization.Crypt;

namespace Sync.Crypt
{
    public class ValidPathStrategyFactory : IValidPathStrategyFactory
    {
        private readonly IUserCache _userCache;
        private readonly ISyncDataStore _syncDataStore;
        private readonly IMultifolderFeatureSyncContext _multifolderFeatureSyncContext;

        public ValidPathStrategyFactory(IUserCache userCache, ISyncDataStore syncDataStore, IMultifolderFeatureSyncContext multifolderFeatureSyncContext)
        {
            _userCache = userCache;
            _syncDataStore = syncDataStore;
            _multifolderFeatureSyncContext = multifolderFeatureSyncContext;
        }

        public IValidPathStrategy GetValidPathStrategy(string folderPath)
        {
            // The checks run in a fixed order: with no current user even multifolder paths are
            // rejected, and a multifolder path is accepted before any team folder sync setting is
            // looked at.
            if(!_userCache.TryGetCurrentUser(out InMemoryUser inMemoryUser))
            {
                return new NoUserValidation();
            }

            if (IsMultifolderSubpath(folderPath))
            {
                return new ValidPathForMultifolder();
            }

            if (inMemoryUser.IsTeamFolderSyncEnabled)
            {
                return new ValidPathForEnabledTeamSync(_syncDataStore){ InMemoryUser = inMemoryUser, PathToValidate = folderPath, };
            }

            return new ValidPathForDisabledTeamSync(_syncDataStore){ PathToValidate = folderPath };
        }

        private bool IsMultifolderSubpath(string folderPath)
        {
            return _multifolderFeatureSyncContext.IsMultifolderPath(folderPath);
        }
    }
}
