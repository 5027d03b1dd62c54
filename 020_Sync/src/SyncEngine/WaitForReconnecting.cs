/*
 * Entered after a WebSocket connection error. When services report stopped, it starts a
 * reconnection attempt and moves to Reconnecting.
 */
using Core.Sync;

namespace Sync.SyncEngine;

public class WaitForReconnecting : BaseState
{
    private readonly IReconnection _reconnection;

    public WaitForReconnecting(IReconnection reconnection)
    {
        _reconnection = reconnection;

        SelfState = SyncState.WaitForReconnecting;
    }

    public override SyncState OnServicesStopped()
    {
        _reconnection.AttemptToReconnect();

        return SyncState.Reconnecting;
    }
}
