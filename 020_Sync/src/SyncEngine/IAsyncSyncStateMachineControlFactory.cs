namespace Sync.SyncEngine;

/// <summary>
/// Factory interface for creating asynchronous disablers for the sync state machine.
/// </summary>
public interface IAsyncSyncStateMachineControlFactory
{
    /// <summary>
    /// Create new instance of ISyncStateMachineAsyncDisabler.
    /// </summary>
    ISyncStateMachineAsyncDisabler AsyncDisabler();
}
