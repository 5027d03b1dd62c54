/*
 * Flips sync on or off for the UI once CanSyncBeModified confirms both a live connection and a
 * session state that can toggle. Exceptions from the sync process call are logged as errors and
 * not rethrown. No reply is sent.
 */
using App.Core.HubCommunication.SignalRBoilerplate;
using App.Core.IPC;
using App.Core.Services;
using Common.Logging;
using Hub.Common;
using System;
using System.Threading.Tasks;

namespace App.Core.HubCommunication
{
    /// <summary>
    /// Switches between enabled and disabled: Disabled leads to EnableSync, and any other
    /// state leads to DisableSync.
    /// </summary>
    public class ToggleSyncStateAction : IHubAction
    {
        private readonly IAppToSyncCommunicator _appToSyncCommunicator;
        private readonly ISession _session;
        private readonly ILogger _logger;

        public ToggleSyncStateAction(IAppToSyncCommunicator appToSyncCommunicator, ISession session, ILogger logger)
        {
            _appToSyncCommunicator = appToSyncCommunicator;
            _session = session;
            _logger = logger;
        }

        public async Task Execute(HubActionChannel channel)
        {
            // Returning here gives the UI no signal, whether the cause was a missing connection or
            // a state that can't toggle.
            if (!CanSyncBeModified())
            {
                return;
            }

            try
            {
                if (_session.CurrentSessionState == Common.Enumerations.SessionStateValue.Disabled)
                {
                    _appToSyncCommunicator.EnableSync();
                }
                else
                {
                    _appToSyncCommunicator.DisableSync();
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex.Message, ex);
            }
        }

        private bool CanSyncBeModified()
        {
            // Only the missing connection is logged; a state whose CanToggle is false blocks the
            // toggle without any log entry.
            if (!_appToSyncCommunicator.IsConnectionEstablished)
            {
                _logger.Warn("Action ToggleSyncStateAction called with Closed A2SCommunicator. This should not happen.");
            }

            return _appToSyncCommunicator.IsConnectionEstablished && _session.CurrentSessionState.CanToggle();
        }
    }
}
