/*
 * Abstracts a WebSocket4Net client as six events and four calls, so callers can open, close, send
 * text or pings and subscribe to socket events without the concrete library type.
 */
using System;
using Common.Infrastructure;
using WebSocket4Net;

namespace Sync.Adapter.WebSocket4Net;

[NoIocRegistrationRequired]
public interface IWebSocket
{
    event EventHandler? Opened;
    event EventHandler? Closed;
    event EventHandler<DataReceivedEventArgs>? DataReceived;
    event EventHandler<SuperSocket.ClientEngine.ErrorEventArgs>? Error;
    event EventHandler<MessageReceivedEventArgs>? MessageReceived;
    event EventHandler<PongReceivedEventArgs>? PongReceived;

    void Send(string message);
    void SendPing();
    void Open();
    void Close();
}
