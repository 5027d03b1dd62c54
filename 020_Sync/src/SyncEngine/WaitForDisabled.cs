/*
 * Waiting state that moves to Disabled once services report that they have stopped.
 */
using Core.Sync;

namespace Sync.SyncEngine;

public class WaitForDisabled : BaseState
{
    public WaitForDisabled()
    {
        SelfState = SyncState.WaitForDisabled;
    }

    public override SyncState OnServicesStopped()
    {
        return SyncState.Disabled;
    }
}
