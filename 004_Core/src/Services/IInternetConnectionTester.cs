/*
 * Declares callback types for regained and lost internet, and a tester that checks whether it is
 * online within a try count (5 by default) and can start or cancel waiting for reconnection.
 */
namespace Core.Services
{
    public delegate void InternetAvailableHandler();

    public delegate void LostInternetConnectionHandler();

    public interface IInternetConnectionTester
    {
        event InternetAvailableHandler OnReconnect;

        bool IsOnline(int maxTryCount = 5);

        void BeginWaitingForReconnect();

        void CancelWaitingForReconnect();
    }
}
