using Common.DB.Models;
using Core.Sync;
using Sync.Synchronization.SyncEngine;
using System;

namespace Sync.SyncEngine;

/// <summary>
/// Raised with the old state and the next state.
/// </summary>
public delegate void OnSyncStateChanged(SyncStateInformation oldState, SyncStateInformation nextState);

/// <summary>
/// The sync state machine. Trigger points for the client's sync are managed with this state machine.
/// </summary>
public interface ISyncStateMachine
{
    /// <summary>
    /// The current sync state.
    /// </summary>
    SyncState State { get; }
    /// <summary>
    /// The current transfer state.
    /// </summary>
    SyncTransferState CurrentSyncTransferState { get; }
    /// <summary>
    /// The session of the current run.
    /// </summary>
    ISyncSession Session { get; set; }
    /// <summary>
    /// Counts the sync runs.
    /// </summary>
    int SyncRunCount { get; }
    /// <summary>
    /// Raised on every state change.
    /// </summary>
    event OnSyncStateChanged SyncStateChanged;

    /// <summary>
    /// Initializes the state machine.
    /// </summary>
    void Initialize();
    /// <summary>
    /// Pause a current synchronization.
    /// </summary>
    void Pause();
    /// <summary>
    /// Cancels the current run.
    /// </summary>
    void Cancel();
    void Start();
    void Suspend();
    void Continue();
    /// <summary>
    /// Disable and Enable switch the machine off and on.
    /// </summary>
    void Disable(); 
    void Enable();
    void RunAgain();
    /// <summary>
    /// The methods from here on are event handlers, and each one turns an event into a transition.
    /// </summary>
    void WebsocketConnectionErrorOccurred(object sender, EventArgs e);
    void DoorBellMessageReceived(object sender, EventArgs e);
    void FilesystemChanged(object sender, EventArgs e);
    void UserPermissionsChanged(object sender, EventArgs e);
    /// <summary>
    /// Called after the connection is restored.
    /// </summary>
    void OnReconnect();
    void OnSyncRunCompleted();
    void OnSyncRunFailed(Exception e);
    /// <summary>
    /// Called once the services have stopped.
    /// </summary>
    void OnServicesStopped();
}
