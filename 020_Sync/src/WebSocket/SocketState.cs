/*
 * Closed is listed first, so an unset SocketState defaults to Closed.
 */
namespace Sync.WebSocket
{
    public enum SocketState
    {
        Closed,
        Connecting,
        Connected,
        Errored,
        Closing
    }
}
