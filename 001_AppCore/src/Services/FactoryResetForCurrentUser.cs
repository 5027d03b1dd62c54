/*
 * Resets the current user to a fresh state. Database connections held here and by the sync process
 * are closed first, then the databases are deleted. Only after that are the OAuth tokens revoked
 * and the user record removed.
 */
using App.Core.DeleteDb;
using App.Core.IPC;
using Core.DB;

namespace App.Core.Services;

public class FactoryResetForCurrentUser : IFactoryResetForCurrentUser
{
    private readonly ISyncDbConnectionManager _syncDbConnectionManager;
    private readonly INotificationDbConnectionManager _notificationDbConnectionManager;
    private readonly IOAuthService _oAuthService;
    private readonly IUserFromDatabaseService _userFromDatabaseService;
    private readonly IDeleteDbControllerFactory _deleteDbControllerFactory;
    private readonly IAppToSyncCommunicator _appToSyncCommunicator;

    public FactoryResetForCurrentUser(ISyncDbConnectionManager syncDbConnectionManager, INotificationDbConnectionManager notificationDbConnectionManager, IOAuthService oAuthService, IUserFromDatabaseService userFromDatabaseService, IDeleteDbControllerFactory deleteDbControllerFactory, IAppToSyncCommunicator appToSyncCommunicator)
    {
        _syncDbConnectionManager = syncDbConnectionManager;
        _oAuthService = oAuthService;
        _userFromDatabaseService = userFromDatabaseService;
        _deleteDbControllerFactory = deleteDbControllerFactory;
        _appToSyncCommunicator = appToSyncCommunicator;
        _notificationDbConnectionManager = notificationDbConnectionManager;
    }

    public void Execute()
    {
        // The sync and notification databases are released here and in the sync process before
        // HandleDeleteDbRequest runs.
        _syncDbConnectionManager.Dispose();
        _appToSyncCommunicator.DisposeSyncDb();

        _notificationDbConnectionManager.Dispose();

        _deleteDbControllerFactory.Create().HandleDeleteDbRequest();

        // Tokens are revoked and the user deleted last, after the database deletion has returned.
        _oAuthService.RevokeTokens();
        _userFromDatabaseService.DeleteCurrentUser();
    }
}
