using Common.Adapter;
using Core.Services;
using Core.Sync;

namespace Sync.SyncEngine;

/// <summary>
/// Holds its dependencies only. Every trigger falls through to the BaseState behaviour while the
/// timed API check is running.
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
}
