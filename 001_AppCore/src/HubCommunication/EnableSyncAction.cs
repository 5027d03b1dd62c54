/*
 * Handles the UI's request to enable sync. When the sync process connection is down it only logs a
 * warning. While the state machine still reports an enabling or disabling error, it acknowledges
 * the failure through the team folder controller instead of enabling. Otherwise it asks the sync
 * process to enable. No reply is sent on the channel in any branch.
 */
using App.Core.HubCommunication.SignalRBoilerplate;
using App.Core.IPC;
using App.Core.Services;
using App.Core.Services.TeamFolderSyncSetupErrorRepository;
using Common.Logging;
using Hub.Common;
using System.Threading.Tasks;

namespace App.Core.HubCommunication
{
    public class EnableSyncAction : IHubAction
    {
        private readonly IAppToSyncCommunicator _appToSyncCommunicator;
        private readonly ILogger _logger;
        private readonly ITeamFolderSyncStateMachine _teamFolderSyncStateMachine;
        private readonly ITeamFolderSyncController _teamFolderSyncController;

        public EnableSyncAction(IAppToSyncCommunicator appToSyncCommunicator, 
            ITeamFolderSyncStateMachine teamFolderSyncStateMachine, 
            ITeamFolderSyncController teamFolderSyncController,
            ILogger logger)
        {
            _appToSyncCommunicator = appToSyncCommunicator;
            _logger = logger;
            _teamFolderSyncStateMachine = teamFolderSyncStateMachine;
            _teamFolderSyncController = teamFolderSyncController;
        }

        public async Task Execute(HubActionChannel channel)
        {
            // Without a connection the request is dropped and the method returns normally, so the
            // UI gets no error back.
            if (!_appToSyncCommunicator.IsConnectionEstablished)
            {
                _logger.Warn("Action EnableSyncAction called with Closed A2SCommunicator. This should not happen.");
                return;
            }

            var executionState = _teamFolderSyncStateMachine.ExecutionState;
            if (executionState is TeamFolderExecutionState.HasErrorWhileDisabling or TeamFolderExecutionState.HasErrorWhileEnabling)
            {
                // We should never arrive here, because we disable the error ignore button in case of a non fixed error.
                _logger.Warn("Enable sync with unsolved Teamfolder errors.");
                // The acknowledgment takes the place of enabling; sync is not enabled on this
                // path.
                _teamFolderSyncController.UserAcknowledgedTeamFolderSyncStateChangeFailed();
                return;
            }

            _appToSyncCommunicator.EnableSync();
        }
    }
}
