/*
 * Hands out a new SyncStateMachineAsyncDisabler on every AsyncDisabler call.
 */
namespace Sync.SyncEngine;

public class AsyncSyncStateMachineControlFactory : IAsyncSyncStateMachineControlFactory
{
    public ISyncStateMachineAsyncDisabler AsyncDisabler()
    {
        return new SyncStateMachineAsyncDisabler();
    }
}
