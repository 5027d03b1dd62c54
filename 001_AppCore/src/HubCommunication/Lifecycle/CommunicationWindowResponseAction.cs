/*
 * Logs at info level that the UI window has connected to the hub. It reads no data, sends nothing
 * and completes synchronously.
 */
using App.Core.HubCommunication.SignalRBoilerplate;
using Common.Logging;

namespace App.Core.HubCommunication.Lifecycle;

public class CommunicationWindowResponseAction : IHubAction
{
    private readonly ILogger _logger;

    public CommunicationWindowResponseAction(ILogger logger)
    {
        _logger = logger;
    }

    public Task Execute(HubActionChannel channel)
    {
        _logger.Info("CommunicationWindowResponseAction called, Ui Window Connected to Hub.");
        return Task.CompletedTask;
    }
}
