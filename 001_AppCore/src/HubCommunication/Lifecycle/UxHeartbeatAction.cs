/*
 * Records each heartbeat from the UI by telling the lifetime watcher that the UX called. It sends
 * no reply and completes synchronously.
 */
using App.Core.HubCommunication.LifetimeManagement;
using App.Core.HubCommunication.SignalRBoilerplate;

namespace App.Core.HubCommunication.Lifecycle;

public class UxHeartbeatAction : IHubAction
{
    private readonly IUxLifetimeWatcher _uxLifetimeWatcher;

    public UxHeartbeatAction(IUxLifetimeWatcher uxLifetimeWatcher)
    {
        _uxLifetimeWatcher = uxLifetimeWatcher;
    }

    public Task Execute(HubActionChannel channel)
    {
        _uxLifetimeWatcher.UxCalled();
        return Task.CompletedTask;
    }
}
