/*
 * Entered after a connection error. Moves to Offline once services report stopped.
 */
using Core.Sync;

namespace Sync.SyncEngine;

public class WaitForOffline : BaseState
{
    public WaitForOffline()
    {
        SelfState = SyncState.WaitForOffline;
    }

    public override SyncState OnServicesStopped()
    {
        return SyncState.Offline;
    }
}
