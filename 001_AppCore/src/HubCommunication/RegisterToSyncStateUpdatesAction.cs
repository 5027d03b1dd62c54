/*
 * Subscribes the calling UI channel to session state changes and pushes each state as a SyncStatus
 * message. Execute stores the channel in a field shared with the event handler, so every later
 * update goes to the most recently registered channel, and it sends the current state at once.
 */
using Hub.Common;
using App.Core.HubCommunication.SignalRBoilerplate;
using Common.Logging;
using System.Threading.Tasks;
using App.Core.Services;
using Common.Enumerations;

namespace App.Core.HubCommunication
{
    public class RegisterToSyncStateUpdatesAction : IHubAction
    {
        private readonly ISessionState _sessionState;
        private readonly ILogger _logger;
        private HubActionChannel _channel;

        public RegisterToSyncStateUpdatesAction(ISessionState sessionState, ILogger logger)
        {
            _sessionState = sessionState;
            _logger = logger;
        }

        public async Task Execute(HubActionChannel channel)
        {
            _channel = channel;
            // Removing the handler first keeps one subscription per instance, so repeated Execute
            // calls don't produce duplicate updates.
            _sessionState.SessionStateChanged -= OnSessionStateChangedSendUpdate;
            _sessionState.SessionStateChanged += OnSessionStateChangedSendUpdate;
            await SendUpdate(_sessionState.CurrentSessionStateValue);
        }

        /// <summary>
        /// The handler is async void, so its exceptions cannot reach the event raiser; they are
        /// caught and logged here instead.
        /// </summary>
        private async void OnSessionStateChangedSendUpdate(object sender, SessionStateChangedEventArgs args)
        {
            try
            {
                await SendUpdate(args.State);
            }
            catch (System.Exception ex)
            {
                _logger.Info("Tray failed to send sync state update: " + ex);
            }
        }

        private async Task SendUpdate(SessionStateValue sessionState)
        {
            // IsDisabled is true only for Disabled; every state is also sent by name.
            var syncStatus = new Hub.Common.MessageData.SyncStatus
            {
                IsDisabled = sessionState == SessionStateValue.Disabled,
                SessionState = sessionState.ToString()
            };

            _logger.Info("Tray got update with status: " + syncStatus.SessionState);
            await _channel.Send(HubMessageNames.App2Ui.SyncStateUpdate, syncStatus);
        }
    }
}
