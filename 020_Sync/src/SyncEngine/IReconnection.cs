
namespace Sync.SyncEngine
{
    /// <summary>
    /// Raised when reconnecting fails for good.
    /// </summary>
    public delegate void ReconnectionFailedHandler();

    /// <summary>
    /// Raised when the connection is back.
    /// </summary>
    public delegate void ReconnectionSucceededHandler();

    /// <summary>
    /// Definition of attempt to reconnect to a (resource) after the connecction has been lostt
    /// </summary>
    public interface IReconnection
    {
        /// <summary>
        /// Indicator flag if the reconnection has been finsihed (triggered events)
        /// </summary>
        bool ReconnectionFinished { get; }

        /// <summary>
        /// Event fired when connection could not be established anymore
        /// </summary>
        event ReconnectionFailedHandler OnReconnectionFailed;

        /// <summary>
        /// Event fired when connection has been established 
        /// </summary>
        event ReconnectionSucceededHandler OnReconnectionSucceeded;

        /// <summary>
        /// Attempt to reconnect after connection has been lost
        /// </summary>
        void AttemptToReconnect();

        /// <summary>
        /// Try if the website is readable
        /// </summary>
        void TryReadTestWebsite();

        /// <summary>
        /// Cancel if is still in a reconnect trial
        /// </summary>
        void Cancel();
    }
}
