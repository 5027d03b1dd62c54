/*
 * A single web socket connection is driven through Closed, Connecting, Connected, Closing and
 * Errored, all kept in _state under _stateLock. OpenConnection builds a fresh socket with a bearer
 * token header and a proxy, then attaches four handlers. OnOpened marks the client connected,
 * resets the web socket service, subscribes to its pids and flushes the subscribe messages queued
 * meanwhile. OnClosed detaches the handlers and raises the connection error event only when the
 * close wasn't announced by CloseConnection or an earlier error. Incoming text is parsed as JSON
 * and routed by its "type" to the matching events.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Common.Logging;
using Common.Services;
using Core.OAuth;
using Core.Services;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Sync.Adapter.WebSocket4Net;
using Sync.Services.WebSocketService;
using WebSocket4Net;

namespace Sync.WebSocket
{
    /// <summary>
    /// The live connection to the server's web socket, authorized by the user's access token. The
    /// messages are JSON objects told apart by "type": the client sends
    /// {"type":"subscribe","pids":[...]}, the server sends "doorbell" (with subsId, tldChash and
    /// tldMhash) when something under a subscribed pid changed, "overflow" when it dropped changes,
    /// and "userPermissionsChanged". On connecting, the client resubscribes to what the web socket
    /// service names; subscriptions asked for while not connected are sent once it is.
    /// </summary>
    public class WebSocketClient : IWebSocketClient
    {
        /// <summary>
        /// The same constant serves the message switch and UserPermissionsChangedEventName, so the
        /// two can't drift apart.
        /// </summary>
        private const string UserPermissionsChanged = "userPermissionsChanged";

        private readonly IApiConfigurationProvider _apiConfigurationProvider;
        private readonly ILogger _logger;
        private readonly IOAuthAccessTokenHandler _oAuthAccessTokenHandler;
        /// <summary>
        /// Holds serialized subscribe messages sent while not connected. OnOpened drains it after
        /// the fresh subscription.
        /// </summary>
        private readonly ThreadSafeQueue<string> _pendingMessages = new();
        private readonly IProxyService _proxyService;
        /// <summary>
        /// Guards _state only. _webSocket is read and replaced outside this lock.
        /// </summary>
        private readonly object _stateLock = new();
        private readonly IWebSocketFactory _webSocketFactory;
        private readonly IWebSocketService _webSocketService;
        private IWebSocket _webSocket;
        private SocketState _state = SocketState.Closed;

        public WebSocketClient(ILogger logger, IWebSocketFactory webSocketFactory, IWebSocketService webSocketService,
            IApiConfigurationProvider apiConfigurationProvider, IOAuthAccessTokenHandler oAuthAccessTokenHandler,
            IProxyService proxyService)
        {
            _logger = logger;
            _webSocketFactory = webSocketFactory;
            _webSocketService = webSocketService;
            _apiConfigurationProvider = apiConfigurationProvider;
            _oAuthAccessTokenHandler = oAuthAccessTokenHandler;
            _proxyService = proxyService;
        }

        public event EventHandler<DoorBellMessageReceivedEventArgs> DoorBellMessageReceivedWithArgs;
        public event EventHandler DoorBellMessageReceived;
        public event EventHandler OverflowMessageReceived;
        public event EventHandler WebsocketConnectionErrorOccurred;
        public event EventHandler UserPermissionsChangedMessageReceived;

        public string UserPermissionsChangedEventName() => UserPermissionsChanged;

        public void OpenConnection()
        {
            lock (_stateLock)
            {
                // A second call while connecting or connected does nothing. From Closed, Errored
                // or Closing, a new socket is built.
                if (_state is SocketState.Connecting or SocketState.Connected) return;
                _state = SocketState.Connecting;
            }

            try
            {
                // The access token is fetched synchronously on every open, so each new socket gets
                // the current one.
                var headers = new List<KeyValuePair<string, string>>
                {
                    new("Authorization", "Bearer " + _oAuthAccessTokenHandler.GetAccessTokenSync())
                };
                _webSocket = _webSocketFactory.CreateWebsocket(_apiConfigurationProvider.WebSocketUri, headers,
                    _proxyService.GetWebSocketClientProxy());
                // The handlers are attached before Open, so no Opened, Error or Closed event is
                // missed.
                _webSocket.Opened += OnOpened;
                _webSocket.Closed += OnClosed;
                _webSocket.Error += OnError;
                _webSocket.MessageReceived += OnMessageReceived;
                _webSocket.Open();
            }
            catch (Exception e)
            {
                // A failure while building or opening is reported like a socket error: the state
                // becomes Errored and the error event is raised.
                _logger.Error("Opening the web socket failed.", e);
                SetState(SocketState.Errored);
                WebsocketConnectionErrorOccurred?.Invoke(this, EventArgs.Empty);
            }
        }

        public void CloseConnection([CallerMemberName] string propertyName = null)
        {
            _logger.Info($"Close web socket, asked by {propertyName}");
            lock (_stateLock)
            {
                // With no socket, or one that is already down, the state just becomes Closed.
                // Close isn't called, so OnClosed doesn't run.
                if (_webSocket == null || _state is SocketState.Closed or SocketState.Errored)
                {
                    _state = SocketState.Closed;
                    return;
                }

                // Closing marks the coming close as expected, so OnClosed raises no error event
                // for it.
                _state = SocketState.Closing;
            }

            _webSocket.Close();
        }

        public void SubscribeAsync(IEnumerable<string> pids)
        {
            // For pids "a" and "b" this gives {"type":"subscribe","pids":["a","b"]}.
            var message = JsonConvert.SerializeObject(new { type = "subscribe", pids });
            lock (_stateLock)
            {
                // The state is checked under the lock and the send happens outside it. When not
                // connected, the message waits in the queue.
                if (_state != SocketState.Connected)
                {
                    _pendingMessages.Enqueue(message);
                    return;
                }
            }

            _webSocket.Send(message);
        }

        public void ReSubscribeAsync()
        {
            // Does nothing when not connected. OnOpened subscribes to the same pids once a
            // connection comes up.
            if (_state == SocketState.Connected) SubscribeAsync(_webSocketService.GetPidsToSubscribe());
        }

        /// <summary>
        /// A connection that failed counts as closed: nothing is left to close.
        /// </summary>
        public bool IsClosed()
        {
            lock (_stateLock) return _state is SocketState.Closed or SocketState.Errored;
        }

        private void OnOpened(object sender, EventArgs e)
        {
            // The state is set to Connected first, so the SubscribeAsync below sends directly
            // instead of queuing. The service is reset before its pids are read.
            SetState(SocketState.Connected);
            _logger.Info("Web socket connected.");
            _webSocketService.Reset();
            SubscribeAsync(_webSocketService.GetPidsToSubscribe());
            while (_pendingMessages.TryDequeue(out var message)) _webSocket.Send(message);
        }

        private void OnClosed(object sender, EventArgs e)
        {
            bool expected;
            lock (_stateLock)
            {
                // Errored counts as expected because OnError has already raised the error event,
                // so a close after an error raises it only once.
                expected = _state is SocketState.Closing or SocketState.Errored;
                _state = SocketState.Closed;
            }

            // The closed socket raises no further events into this client. The next OpenConnection
            // attaches a new socket.
            Detach(_webSocket);
            if (expected) return;

            _logger.Warn("Web socket closed by the other side.");
            WebsocketConnectionErrorOccurred?.Invoke(this, EventArgs.Empty);
        }

        private void OnError(object sender, SuperSocket.ClientEngine.ErrorEventArgs e)
        {
            _logger.Error("Web socket error.", e.Exception);
            // Marking Errored makes the close that may follow count as expected.
            SetState(SocketState.Errored);
            WebsocketConnectionErrorOccurred?.Invoke(this, EventArgs.Empty);
        }

        private void OnMessageReceived(object sender, MessageReceivedEventArgs e)
        {
            JObject message;
            try
            {
                // Text that JObject.Parse rejects is logged and dropped, and no event fires.
                message = JObject.Parse(e.Message);
            }
            catch (JsonException exception)
            {
                _logger.Warn($"Web socket message is no JSON: {e.Message}", exception);
                return;
            }

            // A message without "type" casts to null and lands in the default branch.
            switch ((string)message["type"])
            {
                case "doorbell":
                    // Missing fields become null strings in the event args.
                    var args = new DoorBellMessageReceivedEventArgs((string)message["subsId"], (string)message["tldChash"],
                        (string)message["tldMhash"]);
                    DoorBellMessageReceivedWithArgs?.Invoke(this, args);
                    DoorBellMessageReceived?.Invoke(this, EventArgs.Empty);
                    // Both doorbell events fire first. The quota update then starts without being
                    // awaited, so its failure doesn't reach this handler.
                    _ = _webSocketService.UpdateQuotaIfChangedTldChash(args);
                    break;
                case "overflow":
                    OverflowMessageReceived?.Invoke(this, EventArgs.Empty);
                    break;
                case UserPermissionsChanged:
                    UserPermissionsChangedMessageReceived?.Invoke(this, EventArgs.Empty);
                    break;
                default:
                    _logger.Info($"Web socket message of unknown type: {e.Message}");
                    break;
            }
        }

        private void Detach(IWebSocket webSocket)
        {
            webSocket.Opened -= OnOpened;
            webSocket.Closed -= OnClosed;
            webSocket.Error -= OnError;
            webSocket.MessageReceived -= OnMessageReceived;
        }

        private void SetState(SocketState state)
        {
            lock (_stateLock) _state = state;
        }
    }
}
