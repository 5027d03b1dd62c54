/*
 * Builds an IWebSocket from a URI, a list of custom header name-value pairs and an
 * HttpConnectProxy.
 */
using System.Collections.Generic;
using StaticWebSocketClient = WebSocket4Net.WebSocket;
using SuperSocket.ClientEngine.Proxy;
using Sync.Adapter.WebSocket4Net;

namespace Sync.WebSocket
{
    public interface IWebSocketFactory
    {
        IWebSocket CreateWebsocket(string webSocketUri, List<KeyValuePair<string, string>> listCustomHeaderItems, HttpConnectProxy proxy);
    }
}
