/*
 * Runs a timer-based API check that can be started and stopped, and exposes reconnect and
 * lost-connection events.
 */
namespace Core.Services
{
    public interface ITimedApiAvailableCheck
    {
        /// <summary>
        /// Api became available again
        /// </summary>
        event ApiAvailableHandler OnReconnect;

        event LostInternetConnectionHandler OnLostInternetConnection;

        void StartTestingTimer();

        void StopTestingTimer();
    }
}
