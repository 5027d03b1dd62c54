/*
 * A single flag saying whether a connection is currently available.
 */
namespace Hub.Common.MessageData
{
    public class ConnectivityStatus : IHubMessageData
    {
        public bool IsConnected { get; set; }
    }
}
