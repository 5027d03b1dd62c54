/*
 * Stores the chosen sync folder for the current user and then hands over to the step that
 * finalizes the initial sync.
 */
using System.Threading.Tasks;
using App.Core.IPC;
using App.Core.Services;
using Common.UserManagement;

namespace App.Core.HubCommunication.OnBoarding.InitialSyncSteps;

public class SaveSyncFolderStep : IInitialSyncStep
{
    private readonly IAppToSyncCommunicator _appToSyncCommunicator;
    private readonly IUserFromDatabaseService _userService;
    private readonly IUserCache _userCache;

    public SaveSyncFolderStep(IAppToSyncCommunicator appToSyncCommunicator, IUserFromDatabaseService userService, IUserCache userCache)
    {
        _appToSyncCommunicator = appToSyncCommunicator;
        _userService = userService;
        _userCache = userCache;
    }

    public async Task Execute(InitialSyncContext context)
    {
        var user = _userCache.GetCurrentUser();
        // The new path is written to the database and the cached user is replaced before the sync
        // communicator is told to update user data, so that notification follows both updates.
        user.SyncFolderPath = context.NewSyncFolderPath;
        _userService.UpdateDatabaseUserBy(user);
        _userCache.SetCurrentUser(user);
        _appToSyncCommunicator.UpdateUserData();

        await context.Factory.CreateFinalizeInitialSyncStep().Execute(context);
    }
}
