/*
 * Declares a state of an ISyncStateMachine, which is held in Machine. Each command or event
 * handler returns a SyncState, and only OnSyncRunFailed receives data, an Exception.
 */
using System;
using Core.Sync;
using Sync.SyncEngine;

namespace Sync.Infrastructure;

public interface IState
{
    ISyncStateMachine Machine { get; set; }
    SyncState Cancel();
    SyncState Pause();
    SyncState Start();
    SyncState Continue();
    SyncState Suspend();
    SyncState Enable();
    SyncState Disable();
    SyncState RunAgain();
    SyncState OnWebsocketConnectionErrorOccurred();
    SyncState OnDoorBellMessageReceived();
    SyncState OnFilesystemChanged();
    SyncState OnUserPermissionsChanged();
    SyncState OnReconnect();
    SyncState OnSyncRunCompleted();
    SyncState OnSyncRunFailed(Exception e);
    SyncState OnServicesStopped();
}
