/*
 * Forwards the UI's pause request to the sync process only when the connection is up; otherwise it
 * logs a warning and returns without pausing.
 */
using App.Core.HubCommunication.SignalRBoilerplate;
using App.Core.IPC;
using Common.Logging;
using Hub.Common;
using System.Threading.Tasks;

namespace App.Core.HubCommunication
{
    public class PauseSyncAction : IHubAction
    {
        private readonly IAppToSyncCommunicator _appToSyncCommunicator;
        private readonly ILogger _logger;

        public PauseSyncAction(IAppToSyncCommunicator appToSyncCommunicator, ILogger logger)
        {
            _appToSyncCommunicator = appToSyncCommunicator;
            _logger = logger;
        }

        public async Task Execute(HubActionChannel channel)
        {
            if (!_appToSyncCommunicator.IsConnectionEstablished)
            {
                _logger.Warn("Action PauseSyncAction called with Closed A2SCommunicator. This should not happen.");
                return;
            }
            // Nothing is sent back to the UI after the pause request.
            _appToSyncCommunicator.PauseSync();
        }
    }
}
