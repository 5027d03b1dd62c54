/*
 * In Suspended, only Continue and Disable are overridden. Continue tries to read the test website,
 * restarts the file watcher and moves straight to Reconnecting. Disable stops the background and
 * storage services and waits in WaitForDisabled.
 */
using Core.Sync;
using Sync.Services;

namespace Sync.SyncEngine;

public class Suspended : BaseState
{
    private readonly IReconnection _reconnection;
    private readonly IServiceStopper _serviceStopper;
    private readonly IStorageService _storageService;

    public Suspended(IReconnection reconnection, IServiceStopper serviceStopper, IStorageService storageService)
    {
        _reconnection = reconnection;
        _serviceStopper = serviceStopper;
        _storageService = storageService;

        SelfState = SyncState.Suspended;
    }

    public override SyncState Continue()
    {
        _reconnection.TryReadTestWebsite();
        _storageService.StartFileWatcher();

        return SyncState.Reconnecting;
    }

    public override SyncState Disable()
    {
        _serviceStopper.StopBackgroundServiceAndStorageService();

        return SyncState.WaitForDisabled;
    }
}
