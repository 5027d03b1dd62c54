/*
 * Resumes a team folder sync toggle that stopped on an error, and every path replies with a
 * TeamFolderSyncUpdate. Outside the two error states it only reports the current enabled flag with
 * HasError set. In an error state it pops the stored error and reports failure when that error
 * carries no continuation. Otherwise it resumes the change through the state machine and sends the
 * result.
 */
using App.Core.HubCommunication.SignalRBoilerplate;
using App.Core.Services;
using App.Core.Services.TeamFolderSyncSetupErrorRepository;
using Common.UserManagement;
using Hub.Common;
using Hub.Common.MessageData;

namespace App.Core.HubCommunication;

public class TeamFolderToggleErrorResumeAction : IHubAction
{
    private readonly ITeamFolderSyncController _teamFolderSyncController;
    private readonly ITeamFolderSyncStateMachine _teamFolderSyncStateMachine;
    private readonly IUserCache _userCache;

    public TeamFolderToggleErrorResumeAction(ITeamFolderSyncController teamFolderSyncController,
        ITeamFolderSyncStateMachine teamFolderSyncStateMachine, IUserCache userCache)
    {
        _teamFolderSyncController = teamFolderSyncController;
        _teamFolderSyncStateMachine = teamFolderSyncStateMachine;
        _userCache = userCache;
    }

    public async Task Execute(HubActionChannel channel)
    {
        if (_teamFolderSyncStateMachine.ExecutionState is not TeamFolderExecutionState.HasErrorWhileDisabling &&
            _teamFolderSyncStateMachine.ExecutionState is not TeamFolderExecutionState.HasErrorWhileEnabling)
        {
            // This should never happen, but if we continue this function, the code will crash
            // trying to pop an error from the stack while there isn't any

            var currentEnabledTeamFolderSyncResult = new TeamFolderSyncData
            {
                IsActive = _userCache.GetCurrentUser().IsTeamFolderSyncEnabled,
                HasError = true,
                AlreadyExecuting = _teamFolderSyncStateMachine.ExecutionState is TeamFolderExecutionState.IsEnabling or TeamFolderExecutionState.IsDisabling
            };
            // This reply sets HasError and sets AlreadyExecuting only while an enable or disable
            // is in progress.
            await Send(channel, currentEnabledTeamFolderSyncResult);
            return;
        }

        var errorState = _teamFolderSyncStateMachine.PopError();

        if (errorState.Continuation is null)
        {
            // IsActive is the inverse of the pending state, e.g. a failed attempt to enable
            // (PendingIsEnabledState true) reports IsActive false.
            await Send(channel, new TeamFolderSyncData { IsActive = !errorState.PendingIsEnabledState, HasError = true });
            return;
        }

        // ResumeAfterError wraps the controller call, and the TeamFolderSyncData it returns
        // becomes the reply.
        var result = await _teamFolderSyncStateMachine
            .ResumeAfterError(() => _teamFolderSyncController.ResumeChangeTeamFolderSyncEnabledStateAsync(errorState));

        await Send(channel, result);
    }

    private static async Task Send(HubActionChannel channel, TeamFolderSyncData result)
    {
        await channel
            .Send(HubMessageNames.App2Ui.TeamFolderSyncUpdate,
                result);
    }
}
