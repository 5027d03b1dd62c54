/*
 * Switches team folder sync on or off at the UI's request. The change goes ahead only when there
 * is a current user and the session state is Disabled; otherwise the action replies at once. When
 * allowed, the state machine's enable or disable call receives a delegate that asks the controller
 * to change the enabled state. Whatever result the state machine returns is sent on the same
 * message name that the team folder state getter uses.
 */
using System;
using Hub.Common;
using Hub.Common.MessageData;
using App.Core.HubCommunication.SignalRBoilerplate;
using App.Core.Services;
using App.Core.Services.TeamFolderSyncSetupErrorRepository;
using Common.Enumerations;
using Common.Logging;
using Common.UserManagement;
using System.Threading.Tasks;

namespace App.Core.HubCommunication.Synchronization
{
    public class SetTeamFolderSyncStateAction : IHubAction
    {
        private readonly IUserCache _userCache;
        private readonly ISession _session;
        private readonly ITeamFolderSyncStateMachine _teamFolderSyncStateMachine;
        private readonly ILogger _logger;
        private readonly ITeamFolderSyncController _teamFolderSyncController;

        public SetTeamFolderSyncStateAction(
            IUserCache userCache,
            ISession session,
            ILogger logger,
            ITeamFolderSyncStateMachine teamFolderSyncStateMachine,
            ITeamFolderSyncController teamFolderSyncController)
        {
            _userCache = userCache;
            _session = session;
            _logger = logger;
            _teamFolderSyncStateMachine = teamFolderSyncStateMachine;
            _teamFolderSyncController = teamFolderSyncController;
        }

        public async Task Execute(HubActionChannel channel)
        {
            var data = channel.GetMessageData<TeamFolderSyncData>();
            // Without a user or unless the sync is disabled, the reply carries the opposite of the
            // requested state, so the UI switch falls back.
            if (_userCache.GetCurrentUser() == null || _session.CurrentSessionState != SessionStateValue.Disabled)
            {
                await Send(channel, new TeamFolderSyncData { IsActive = !data.IsActive, HasError = false });
                return;
            }

            // The requested state is logged before the state machine is involved, so the log shows
            // every accepted request.
            _logger.Info($"{nameof(SetTeamFolderSyncStateAction)}: {data.IsActive}");
            if (data.IsActive)
            {
                // The delegate is only passed here, and the state machine decides whether and when
                // to run it. It captures data.IsActive, which is true on this branch.
                var result = await _teamFolderSyncStateMachine.EnableTeamfolder(() =>
                    _teamFolderSyncController.ChangeTeamFolderSyncEnabledStateAsync(data.IsActive));
                await Send(channel, result);
            }
            else
            {
                // Same pattern as enabling, with the captured data.IsActive being false on this
                // branch.
                var result = await _teamFolderSyncStateMachine.DisableTeamfolder(() =>
                    _teamFolderSyncController.ChangeTeamFolderSyncEnabledStateAsync(data.IsActive));
                await Send(channel, result);
            }
        }

        private static async Task Send(HubActionChannel channel, TeamFolderSyncData result)
        {
            await channel.Send(HubMessageNames.App2Ui.K2U_TeamFolderSyncActiveState, result);
        }
    }
}
