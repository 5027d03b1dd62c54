/*
 * Entered from Pause or a bad request. Moves to Paused once services report stopped.
 */
using Core.Sync;

namespace Sync.SyncEngine;

public class WaitForPause : BaseState
{
    public WaitForPause()
    {
        SelfState = SyncState.WaitForPause;
    }

    public override SyncState OnServicesStopped()
    {
        return SyncState.Paused;
    }
}
