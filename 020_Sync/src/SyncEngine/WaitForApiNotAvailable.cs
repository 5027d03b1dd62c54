using Common.Adapter;
using Core.Services;
using Core.Sync;

namespace Sync.SyncEngine;

/// <summary>
/// Waits for the services to stop, then starts the timed API check and enters ApiNotAvailable;
/// every other trigger falls through to the BaseState behaviour.
/// </summary>
public class WaitForApiNotAvailable : BaseState
{
    private readonly ITask _task;
    private readonly ITimedApiAvailableCheck _timedApiAvailableCheck;

    public WaitForApiNotAvailable(ITimedApiAvailableCheck timedApiAvailableCheck, ITask task)
    {
        _timedApiAvailableCheck = timedApiAvailableCheck;
        _task = task;

        SelfState = SyncState.WaitForApiNotAvailable;
    }

    public override SyncState OnServicesStopped()
    {
        _task.Run(_timedApiAvailableCheck.StartTestingTimer);
        return SyncState.ApiNotAvailable;
    }
}
