/*
 * Snapshot of the sync and transfer state. EventManager.RaiseSyncStateChanged passes one as the
 * old state and one as the new state.
 */
namespace Core.Sync;

public class SyncStateInformation
{
    public SyncState SyncState { get; init; }
    
    public SyncTransferState SyncTransferState { get; init; }

    public bool HasFatalErrors { get; init; }
}
