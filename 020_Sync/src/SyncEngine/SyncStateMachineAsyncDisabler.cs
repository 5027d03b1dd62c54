using System.Threading.Tasks;
using Core.Sync;

namespace Sync.SyncEngine;

public class SyncStateMachineAsyncDisabler : ISyncStateMachineAsyncDisabler
{
    private TaskCompletionSource<SyncState> _completionSource;

    /// <summary>
    /// Returns true when the machine reached Disabled within waitTime. The handler is subscribed
    /// before Disable() so that a change fired during that call is not missed.
    /// </summary>
    public async Task<bool> RunAsync(ISyncStateMachine machine, System.TimeSpan waitTime)
    {
        _completionSource = new TaskCompletionSource<SyncState>();
        Task<SyncState> waitTask = _completionSource.Task;

        machine.SyncStateChanged += ContextOnSyncStateChanged;
        machine.Disable();

        // Covers a machine that was already Disabled before any event was raised.
        if (machine.State == SyncState.Disabled)
            _completionSource.TrySetResult(SyncState.Disabled);

        await Task.WhenAny(
            Task.Delay(waitTime),
            waitTask
        );

        // The handler is removed on both the success and the timeout path.
        machine.SyncStateChanged -= ContextOnSyncStateChanged;

        return waitTask.IsCompleted;
    }

    private void ContextOnSyncStateChanged(SyncStateInformation oldState, SyncStateInformation nextState)
    {
        // The source may already have been completed, for example once by the state
        // check and again by this event, so completion is attempted rather than forced.
        if (nextState.SyncState == SyncState.Disabled)
            _completionSource.TrySetResult(nextState.SyncState);
    }
}
