/*
 * Prepares the per-account local state at login and at resync. Both paths first dispose open
 * database connections, then ensure the user database folder exists and initialize the account's
 * databases. Login also disposes the multifolder connection and records on the cached user whether
 * this is a reinstall; resync instead prepares the user data folder and clears the selective-sync
 * flag before the databases are set up again.
 */
using Common.DB.Models;
using Common.UserManagement;

using Core.DB;
using Core.MultifolderInterfaces;


namespace App.Core.Services
{
    public class SessionSetupService : ISessionSetupService
    {
        private readonly IAppInfrastructureService _appInfrastructureService;
        private readonly IUserCache _userCache;
        private readonly ISyncDbConnectionManager _syncDbConnectionManager;
        private readonly INotificationDbConnectionManager _notificationDbConnectionManager;
        private readonly IMultifolderFeatureContext _multifolderFeatureContext;

        public SessionSetupService(IAppInfrastructureService appInfrastructureService, IUserCache userCache, ISyncDbConnectionManager syncDbConnectionManager, INotificationDbConnectionManager notificationDbConnectionManager, IMultifolderFeatureContext multifolderFeatureContext)
        {
            this._appInfrastructureService = appInfrastructureService;
            this._userCache = userCache;
            this._syncDbConnectionManager = syncDbConnectionManager;
            this._notificationDbConnectionManager = notificationDbConnectionManager;
            _multifolderFeatureContext = multifolderFeatureContext;
        }

        public void SetupOnLogin(bool isNewUser)
        {
            // Connections from an earlier session are released before any database is set up again
            // below.
            _syncDbConnectionManager.Dispose();
            _notificationDbConnectionManager.Dispose();
            _multifolderFeatureContext.DisposeConnection();

            // setup local paths and databases
            #region Local Paths and DBs
            _appInfrastructureService.EnsureUserDbFolder();
            // Needs a cached current user, since GetCurrentUser is dereferenced directly; the
            // reinstall check runs after the folder exists and before the databases are
            // initialized.
            _userCache.GetCurrentUser().IsReinstall = _appInfrastructureService.IsReinstall(isNewUser);
            _appInfrastructureService.InitializeDbsForAccount();
            #endregion
        }
        public void SetupOnResync()
        {
            _syncDbConnectionManager.Dispose();
            _notificationDbConnectionManager.Dispose();
            // Runs only after the sync and notification connections are released, and before the
            // folder is ensured again.
            _appInfrastructureService.PrepareUserDataFolderForResync();
            ResetIsSelectiveSyncFlag();

            #region Local Paths and DBs
            _appInfrastructureService.EnsureUserDbFolder();
            _appInfrastructureService.InitializeDbsForAccount();
            #endregion
        }

        private void ResetIsSelectiveSyncFlag()
        {
            // With no cached user the flag reset is skipped without error.
            if (_userCache.TryGetCurrentUser(out var currentUser))
            {
                // We need to reset this flag, otherwise we'll still show "Exclude from sync" options after use has resynced
                currentUser.IsSelectiveSyncActive = false;
            }
        }
    }
}
