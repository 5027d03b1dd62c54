// Stands in for WebSocket4Net's event argument types and WebSocketVersion (see WebSocket.cs).
namespace WebSocket4Net;

public class MessageReceivedEventArgs(string message) : EventArgs
{
    public string Message { get; } = message;
}

public class DataReceivedEventArgs(byte[] data) : EventArgs
{
    public byte[] Data { get; } = data;
}

/// <summary>A pong frame came in, the server's answer to SendPing.</summary>
public class PongReceivedEventArgs : EventArgs
{
}

public enum WebSocketVersion
{
    Rfc6455
}
