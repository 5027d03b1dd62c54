/*
 * Entered from Running on insufficient storage. Moves to InsufficientStorage once services report
 * stopped.
 */
using Core.Sync;

namespace Sync.SyncEngine;

public class WaitForInsufficientStorage : BaseState
{
    public WaitForInsufficientStorage()
    {
        SelfState = SyncState.WaitForInsufficientStorage;
    }

    public override SyncState OnServicesStopped()
    {
        return SyncState.InsufficientStorage;
    }
}
