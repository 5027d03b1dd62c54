/*
 * Forwards each notification to the UI at once when a UI connection is active, and otherwise
 * stores it in a first-in-first-out queue. The constructor subscribes to the connection manager's
 * change event. When that event reports a connection, the queued notifications are sent in arrival
 * order. Dispose removes the subscription.
 */
using App.Core.HubCommunication;
using App.Core.HubCommunication.Interfaces;

using Hub.Common.MessageData;

using System.Collections.Concurrent;
using System.Threading.Tasks;

namespace App.Core.Notifications
{
    public class NotificationCache : INotificationCache, System.IDisposable
    {
        private readonly IAppToUiCommunicator _app2UiCommunicator;
        private readonly ISingleConnectionManager _uiConnectionManager;
        /// <summary>
        /// ConcurrentQueue lets SendNotification enqueue while the connection handler dequeues,
        /// possibly on different threads.
        /// </summary>
        private readonly ConcurrentQueue<ShowNotificationData> _notificationDataQueue = new ConcurrentQueue<ShowNotificationData>();

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="app2UiCommunicator">App to UI communication.</param>
        /// <param name="uiConnectionManager">UI connection manager.</param>
        public NotificationCache(IAppToUiCommunicator app2UiCommunicator, ISingleConnectionManager uiConnectionManager)
        {
            _app2UiCommunicator = app2UiCommunicator;
            _uiConnectionManager = uiConnectionManager;

            // The manager keeps a reference to this handler until Dispose unsubscribes it.
            _uiConnectionManager.UiConnectionChanged += OnUiConnectionChanged;
        }

        /// <inheritdoc />
        public async Task SendNotification(ShowNotificationData notificationData)
        {
            if (_uiConnectionManager.HasActiveConnection)
            {
                await _app2UiCommunicator.SendNotification(notificationData);
            }
            else
            {
                // A queued notification is only sent when a later connection event reports true.
                _notificationDataQueue.Enqueue(notificationData);
            }
        }


        #region IDisposable implementation

        public void Dispose()
        {
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {
            if (disposing == false)
            {
                return;
            }

            // Unsubscribing stops the manager from calling into this instance after disposal.
            _uiConnectionManager.UiConnectionChanged -= OnUiConnectionChanged;
        }

        #endregion

        /// <summary>
        /// Connection changed handler.
        /// </summary>
        /// <param name="hasConnection">If <c>true</c> the app has a client connected, <c>false</c> otherwise.</param>
        private async Task OnUiConnectionChanged(bool hasConnection)
        {
            // A disconnect event does nothing, so queued items wait for the next connection.
            if (hasConnection == true)
            {
                // Checking the connection on each pass stops draining if the UI disconnects
                // midway, and undelivered items stay queued for the next connection.
                while (_uiConnectionManager.HasActiveConnection == true
                       && _notificationDataQueue.TryDequeue(out var notificationData))
                {
                    await _app2UiCommunicator.SendNotification(notificationData);
                }
            }
        }
    }
}
