/*
 * Implements IWebSocket by forwarding every event subscription and every call straight to one
 * WebSocket4Net socket passed in at construction. The event add and remove accessors attach
 * handlers to the wrapped socket's own events, so a handler removed through the adapter must be
 * the same delegate that was added. The adapter holds no state of its own beyond that one
 * reference.
 */
using System;
using WebSocket4Net;

namespace Sync.Adapter.WebSocket4Net;

public class WebSocketAdapter : IWebSocket
{
    private readonly global::WebSocket4Net.WebSocket _webSocket;

    /// <summary>
    /// The socket is stored as given without a null check, so a null argument only surfaces when an
    /// event or call first touches it.
    /// </summary>
    public WebSocketAdapter(global::WebSocket4Net.WebSocket webSocket)
    {
        _webSocket = webSocket;
    }

    public event EventHandler? Opened
    {
        add => _webSocket.Opened += value;
        remove => _webSocket.Opened -= value;
    }

    public event EventHandler? Closed
    {
        add => _webSocket.Closed += value;
        remove => _webSocket.Closed -= value;
    }

    public event EventHandler<DataReceivedEventArgs>? DataReceived
    {
        add => _webSocket.DataReceived += value;
        remove => _webSocket.DataReceived -= value;
    }

    public event EventHandler<SuperSocket.ClientEngine.ErrorEventArgs>? Error
    {
        add => _webSocket.Error += value;
        remove => _webSocket.Error -= value;
    }

    public event EventHandler<MessageReceivedEventArgs>? MessageReceived
    {
        add => _webSocket.MessageReceived += value;
        remove => _webSocket.MessageReceived -= value;
    }

    public event EventHandler<PongReceivedEventArgs>? PongReceived
    {
        add => _webSocket.PongReceived += value;
        remove => _webSocket.PongReceived -= value;
    }

    public void Send(string message)
    {
        _webSocket.Send(message);
    }

    public void SendPing()
    {
        _webSocket.SendPing();
    }

    public void Open()
    {
        _webSocket.Open();
    }

    public void Close()
    {
        _webSocket.Close();
    }
}
