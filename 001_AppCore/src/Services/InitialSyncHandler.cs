/*
 * Decides when the initial sync must run and wraps it with setup and completion steps.
 * RequiresInitialSync, HasConsented and IsInitialSyncDone only read the cached user or the
 * infrastructure, and NeedsReSync only reads the folder state it is given. PrepareInitialSync
 * belongs before the sync and FinishInitialSync after it. FinishInitialSync clears the reinstall
 * flag, which is one of the triggers RequiresInitialSync checks.
 */
using Common.Enumerations;
using Common.Logging;
using Common.Services.ShortcutService;
using Common.Services.ShortcutService.ShortcutInformation;
using Common.UserManagement;
using Core.Crypt;

namespace App.Core.Services
{
    public class InitialSyncHandler : IInitialSyncHandler
    {
        private readonly ILogger _logger;
        private readonly IUserCache _userCache;
        private readonly ISessionSetupService _sessionSetupService;
        private readonly IAppInfrastructureService _appInfrastructureService;
        private readonly IShortcutService _shortcutService;
        private readonly IShortcutCreationInformationService _shortcutCreationInformationService;
        private readonly IUserKeyManager _userKeyManager;

        public InitialSyncHandler(ILogger logger, IUserCache userCache, ISessionSetupService sessionSetupService, IAppInfrastructureService appInfrastructureService, IShortcutService shortcutService, IShortcutCreationInformationService shortcutCreationInformationService, IUserKeyManager userKeyManager)
        {
            _logger = logger;
            _userCache = userCache;
            _sessionSetupService = sessionSetupService;
            _appInfrastructureService = appInfrastructureService;
            _shortcutService = shortcutService;
            _shortcutCreationInformationService = shortcutCreationInformationService;
            _userKeyManager = userKeyManager;
        }

        public bool RequiresInitialSync(bool isNewUser)
        {
            // Without a signed-in user no sync is requested, whatever isNewUser says.
            var isSignIn = _userCache.TryGetCurrentUser(out var currentUser);
            if (!isSignIn)
            {
                return false;
            }

            var isSyncFolderPathEmpty = string.IsNullOrEmpty(currentUser.SyncFolderPath);
            // Any one of the three conditions is enough. A returning user with a sync folder set
            // and no reinstall flag needs no sync.
            var isInitialSyncRequired = (isNewUser || currentUser.IsReinstall) || isSyncFolderPathEmpty;

            if (isInitialSyncRequired)
            {
                _logger.Info($"InitialSync required: " +
                             $"IsNewUser: {isNewUser}, " +
                             $"IsReinstall: {currentUser.IsReinstall}, " +
                             $"SyncFolderPath empty: {isSyncFolderPathEmpty}");
            }

            return isInitialSyncRequired;
        }

        public bool HasConsented()
        {
            var loggedInUser = _userCache.GetCurrentUser();
            // Both consent choices must have been made, whatever the answers were. No user means
            // no consent.
            return loggedInUser is not null
                   && loggedInUser.SendUserStatistics.IsSet()
                   && loggedInUser.ShowMarketingMessages.IsSet();
        }

        public bool NeedsReSync(SyncFolderState syncFolderState)
        {
            //whenever an state which indicates that the VFS men files doesn't appropriately match the local db persists, we need to initiate an initial startSyncService which recreates the db
            return syncFolderState == SyncFolderState.DeletionDbToLocal
                   || syncFolderState == SyncFolderState.ResyncOriginalNotReadable
                   || syncFolderState == SyncFolderState.DatabaseCommunicationFailure;
        }

        public void PrepareInitialSync()
        {
            _userKeyManager.Initialize();
            _sessionSetupService.SetupOnResync();
        }

        public void FinishInitialSync()
        {
            // The local folder infrastructure is ensured first, and then the shortcuts are rebuilt
            // from freshly fetched creation information.
            _appInfrastructureService.EnsureLocalSyncFolderInfrastructure();

            var shortcutCreationInformation = _shortcutCreationInformationService.GetShortcutCreationInformation();
            _shortcutService.Update(shortcutCreationInformation);

            // With no signed-in user the flag stays as it is. Otherwise clearing IsReinstall stops
            // that flag from forcing another initial sync.
            if (_userCache.TryGetCurrentUser(out var loggedUser))
            {
                loggedUser.IsReinstall = false;
            }
        }

        public bool IsInitialSyncDone()
        {
            var currentUser = _userCache.GetCurrentUser();
            // A null user gives a null path and so false. Both a sync folder path and a valid
            // database are required.
            return !string.IsNullOrEmpty(currentUser?.SyncFolderPath) && _appInfrastructureService.HasValidDatabase();
        }
    }
}
