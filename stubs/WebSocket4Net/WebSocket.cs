// Stands in for WebSocket4Net's WebSocket in the version 020_Sync was written against, which has
// SendPing and PongReceived (the served 0.15.1 lacks them): only the members 020 calls. Handshake,
// TLS, proxy and frames are .NET's ClientWebSocket's work; SendPing puts a ping frame between its
// frames on the connection, and ControlFrameStream tells the pongs that come back.
using System.Net;
using System.Net.WebSockets;
using System.Security.Authentication;
using System.Text;
using SuperSocket.ClientEngine;
using ErrorEventArgs = SuperSocket.ClientEngine.ErrorEventArgs;
using SuperSocket.ClientEngine.Proxy;

namespace WebSocket4Net;

/// <summary>
/// Wraps .NET's ClientWebSocket. Unlike WebSocket4Net's class, its only public members are the
/// constructor, Open, Send, SendPing, Close, Proxy and six events, with no State or automatic-ping
/// members. Proxy counts only through a ProxyConnectorBase's ProxyEndPoint, which is handed to
/// SocketsHttpHandler as a WebProxy, whereas the library connects through the connector itself.
/// Send blocks until the message is sent, and Open's background loop joins the fragments of each
/// message before raising MessageReceived or DataReceived.
/// </summary>
public class WebSocket
{
    private readonly CancellationTokenSource _cancel = new();
    private readonly EndPoint _httpConnectProxy;
    private readonly ClientWebSocket _socket = new();
    private readonly SslProtocols _sslProtocols;
    private readonly Uri _uri;
    private ControlFrameStream _stream;

    public WebSocket(string uri, string subProtocol, List<KeyValuePair<string, string>> cookies,
        List<KeyValuePair<string, string>> customHeaderItems, string userAgent, string origin, WebSocketVersion version,
        EndPoint httpConnectProxy, SslProtocols sslProtocols, int receiveBufferSize)
    {
        _uri = new Uri(uri);
        if (!string.IsNullOrEmpty(subProtocol)) _socket.Options.AddSubProtocol(subProtocol);
        if (cookies?.Count > 0) _socket.Options.SetRequestHeader("Cookie", string.Join("; ", cookies.Select(c => c.Key + "=" + c.Value)));
        foreach (var header in (customHeaderItems ?? []).GroupBy(h => h.Key))
            _socket.Options.SetRequestHeader(header.Key, string.Join(", ", header.Select(h => h.Value)));
        if (!string.IsNullOrEmpty(userAgent)) _socket.Options.SetRequestHeader("User-Agent", userAgent);
        if (!string.IsNullOrEmpty(origin)) _socket.Options.SetRequestHeader("Origin", origin);
        if (receiveBufferSize > 0) _socket.Options.SetBuffer(receiveBufferSize, receiveBufferSize);
        _httpConnectProxy = httpConnectProxy;
        _sslProtocols = sslProtocols;
    }

    public event EventHandler Opened;
    public event EventHandler Closed;
    public event EventHandler<DataReceivedEventArgs> DataReceived;
    public event EventHandler<ErrorEventArgs> Error;
    public event EventHandler<MessageReceivedEventArgs> MessageReceived;
    public event EventHandler<PongReceivedEventArgs> PongReceived;

    /// <summary>An HTTP CONNECT proxy (HttpConnectProxy) the connection goes through.</summary>
    public IProxyConnector Proxy { get; set; }

    /// <summary>Connects in the background: Opened, then the messages, then Closed; a failure raises Error before Closed.</summary>
    public void Open() => _ = RunAsync();

    public void Send(string message)
    {
        EnsureOpen();
        _socket.SendAsync(Encoding.UTF8.GetBytes(message), WebSocketMessageType.Text, true, CancellationToken.None).GetAwaiter().GetResult();
    }

    public void SendPing()
    {
        EnsureOpen();
        _stream.WritePing();
    }

    /// <summary>Sends the close frame and waits up to five seconds for the other side's; a connect under way is called off.</summary>
    public void Close()
    {
        if (_socket.State == WebSocketState.Open) _ = _socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, "", CancellationToken.None);
        _cancel.CancelAfter(_socket.State == WebSocketState.Connecting ? TimeSpan.Zero : TimeSpan.FromSeconds(5));
    }

    private void EnsureOpen()
    {
        if (_socket.State != WebSocketState.Open) throw new InvalidOperationException("You must send data by websocket after websocket is opened!");
    }

    private async Task RunAsync()
    {
        try
        {
            var handler = new SocketsHttpHandler
            {
                PlaintextStreamFilter = (context, _) =>
                    ValueTask.FromResult<Stream>(_stream = new ControlFrameStream(context.PlaintextStream, () => PongReceived?.Invoke(this, new PongReceivedEventArgs())))
            };
            var proxy = (Proxy as ProxyConnectorBase)?.ProxyEndPoint ?? _httpConnectProxy;
            if (proxy != null) handler.Proxy = proxy is DnsEndPoint dns ? new WebProxy(dns.Host, dns.Port) : new WebProxy(proxy.ToString());
            if (_sslProtocols != SslProtocols.None) handler.SslOptions.EnabledSslProtocols = _sslProtocols;
            using var invoker = new HttpMessageInvoker(handler);
            await _socket.ConnectAsync(_uri, invoker, _cancel.Token);
            Opened?.Invoke(this, EventArgs.Empty);

            var buffer = new byte[16 * 1024];
            using var message = new MemoryStream();
            while (true)
            {
                var received = await _socket.ReceiveAsync(buffer, _cancel.Token);
                if (received.MessageType == WebSocketMessageType.Close) break;
                message.Write(buffer, 0, received.Count);
                if (!received.EndOfMessage) continue;
                var data = message.ToArray();
                message.SetLength(0);
                if (received.MessageType == WebSocketMessageType.Text) MessageReceived?.Invoke(this, new MessageReceivedEventArgs(Encoding.UTF8.GetString(data)));
                else DataReceived?.Invoke(this, new DataReceivedEventArgs(data));
            }

            if (_socket.State == WebSocketState.CloseReceived) await _socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, "", CancellationToken.None);
        }
        catch (Exception e)
        {
            if (!_cancel.IsCancellationRequested) Error?.Invoke(this, new ErrorEventArgs(e));
        }

        _socket.Dispose();
        Closed?.Invoke(this, EventArgs.Empty);
    }
}
