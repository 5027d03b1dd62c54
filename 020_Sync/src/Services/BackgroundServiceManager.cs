/*
 * Starts and stops the background services, which here consist only of the WebSocket connection,
 * and logs each step.
 */
using Common.Logging;
using Sync.WebSocket;

namespace Sync.Services;

public class BackgroundServiceManager : IBackgroundServiceManager
{
    private readonly ILogger _logger;
    private readonly IWebSocketClient _webSocketClient;

    public BackgroundServiceManager(ILogger logger, IWebSocketClient webSocketClient)
    {
        _logger = logger;
        _webSocketClient = webSocketClient;
    }

    public void StartServices()
    {
        _logger.Info("BackgroundServiceManager: Start all background services");

        try
        {
            // A failed open is logged as a warning and swallowed, so startup carries on without a
            // connection.
            _webSocketClient.OpenConnection();
        }
        catch (Exception ex)
        {
            _logger.Warn("BackgroundServiceManager WebSocket: Open connection failed.", ex);
        }
    }

    public void StopServices()
    {
        _logger.Info("BackgroundServiceManager: Stop all background services");
        // Passes a reason to the close call; the null-conditional skips the call when no client is
        // set.
        _webSocketClient?.CloseConnection("StopServices");
    }
}
