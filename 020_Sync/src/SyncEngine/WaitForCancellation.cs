using Core.Sync;

namespace Sync.SyncEngine;

public class WaitForCancellation : BaseState
{
    public WaitForCancellation()
    {
        SelfState = SyncState.WaitForCancellation;
    }

    /// <summary>
    /// Reached after Running.Cancel. Once the services stop, the machine returns to Idle.
    /// </summary>
    public override SyncState OnServicesStopped()
    {
        return SyncState.Idle;
    }
}
