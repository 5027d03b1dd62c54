/*
 * Forwards a UI restart request to the connections coordinator and returns a completed task once
 * RestartUi returns. The channel is not read and no reply is sent.
 */
using App.Core.HubCommunication.LifetimeManagement;
using App.Core.HubCommunication.SignalRBoilerplate;

namespace App.Core.HubCommunication.Lifecycle;

public class RestartUiAction : IHubAction
{
    private readonly IUxConnectionsCoordinator _uxConnectionsCoordinator;

    public RestartUiAction(IUxConnectionsCoordinator uxConnectionsCoordinator)
    {
        _uxConnectionsCoordinator = uxConnectionsCoordinator;
    }
    
    public Task Execute(HubActionChannel channel)
    {
        _uxConnectionsCoordinator.RestartUi();
        return Task.CompletedTask;
    }
}
