/*
 * Entered from Suspend while running. Moves to Suspended once services report stopped.
 */
using Core.Sync;

namespace Sync.SyncEngine;

public class WaitForSuspended : BaseState
{
    public WaitForSuspended()
    {
        SelfState = SyncState.WaitForSuspended;
    }

    public override SyncState OnServicesStopped()
    {
        return SyncState.Suspended;
    }
}
