using System.Collections.Generic;
using System.Security.Authentication;
using SuperSocket.ClientEngine.Proxy;
using Sync.Adapter.WebSocket4Net;

namespace Sync.WebSocket
{
    /// <summary>
    /// Builds a WebSocket4Net socket for the RFC 6455 protocol with the given headers, going
    /// through the proxy when one is given.
    /// </summary>
    public class WebSocketFactory : IWebSocketFactory
    {
        public IWebSocket CreateWebsocket(string webSocketUri, List<KeyValuePair<string, string>> listCustomHeaderItems, HttpConnectProxy proxy)
        {
            var webSocket = new global::WebSocket4Net.WebSocket(webSocketUri, string.Empty, null, listCustomHeaderItems,
                string.Empty, string.Empty, global::WebSocket4Net.WebSocketVersion.Rfc6455, null, SslProtocols.None, 0);
            if (proxy != null) webSocket.Proxy = proxy;
            return new WebSocketAdapter(webSocket);
        }
    }
}
