/*
 * Holds the current sync state and turns each trigger into a transition. The trigger is forwarded
 * to the current state object, and the state it returns is resolved into a fresh state object that
 * becomes current. Every public trigger except Initialize runs under one lock, so transitions
 * happen one at a time. Changes to State or to the transfer state raise SyncStateChanged with old
 * and new snapshots, and the transfer state is driven by sync event manager events.
 */
using System;
using System.Runtime.CompilerServices;
using Common.Logging;
using Core.Sync;
using Sync.Infrastructure;
using Sync.Synchronization.SyncEngine;

namespace Sync.SyncEngine;

public class SyncStateMachine : ISyncStateMachine
{
    /// <summary>
    /// Guards _currentStateInstance and State, so one trigger's transition completes before the
    /// next trigger reads the current state object.
    /// </summary>
    private readonly object _lock = new();
    private readonly ILogger _logger;
    private readonly IStateResolver _stateResolver;
    private readonly ISyncErrorController _syncErrorController;
    private IState _currentStateInstance;
    private SyncTransferState _currentSyncTransferState;
    private SyncState _state;

    public SyncStateMachine(IStateResolver stateResolver, ILogger logger, ISyncEventManager syncEventManager,
        ISyncErrorController syncErrorController)
    {
        _stateResolver = stateResolver;
        _logger = logger;
        _syncErrorController = syncErrorController;
        CurrentSyncTransferState = SyncTransferState.StandBy;

        // Starts with an empty session. Running.RestartSync replaces it before each chained run.
        Session = new SyncSession();

        // These handlers set the transfer state without taking _lock.
        syncEventManager.SyncPresync += () => { CurrentSyncTransferState = SyncTransferState.StandBy; };
        syncEventManager.SyncDownloading += () => { CurrentSyncTransferState = SyncTransferState.Downloading; };
        syncEventManager.SyncUploading += () => { CurrentSyncTransferState = SyncTransferState.Uploading; };
        syncEventManager.SyncNoDataTransfer += () => { CurrentSyncTransferState = SyncTransferState.NoTransfer; };
    }

    public int SyncRunCount { get; private set; }

    public SyncTransferState CurrentSyncTransferState
    {
        get => _currentSyncTransferState;
        set
        {
            // An unchanged value raises no event. HasFatalErrors is read separately for the old
            // and new snapshots, and both snapshots carry the same State.
            if (_currentSyncTransferState == value) return;
            var oldSyncStateInformation = new SyncStateInformation
            {
                SyncTransferState = _currentSyncTransferState, SyncState = State,
                HasFatalErrors = _syncErrorController.HasFatalErrors()
            };
            _currentSyncTransferState = value;
            OnSyncStateChanged(oldSyncStateInformation,
                new SyncStateInformation
                {
                    SyncTransferState = value, SyncState = State, HasFatalErrors = _syncErrorController.HasFatalErrors()
                });
        }
    }

    public SyncState State
    {
        get => _state;
        set
        {
            CountSyncRuns(_state, value);
            // Setting the same state raises no event, but GotoStateInternal has already replaced
            // the state object by this point.
            if (_state == value) return;
            var oldSyncStateInformation = new SyncStateInformation
            {
                SyncState = _state, SyncTransferState = CurrentSyncTransferState,
                HasFatalErrors = _syncErrorController.HasFatalErrors()
            };
            _state = value;
            OnSyncStateChanged(oldSyncStateInformation,
                new SyncStateInformation
                {
                    SyncState = value, SyncTransferState = CurrentSyncTransferState,
                    HasFatalErrors = _syncErrorController.HasFatalErrors()
                });
        }
    }

    public ISyncSession Session { get; set; }

    public event OnSyncStateChanged SyncStateChanged;

    /// <summary>
    /// Takes no lock and goes to Disabled whatever the current state is. It must run before any
    /// trigger, because triggers call into _currentStateInstance, which stays null until then.
    /// </summary>
    public void Initialize()
    {
        GotoState(SyncState.Disabled, nameof(Initialize));
    }

    public void Pause()
    {
        lock (_lock)
        {
            GotoState(_currentStateInstance.Pause(), nameof(Pause));
        }
    }

    public void Cancel()
    {
        lock (_lock)
        {
            GotoState(_currentStateInstance.Cancel(), nameof(Cancel));
        }
    }

    public void Start()
    {
        lock (_lock)
        {
            GotoState(_currentStateInstance.Start(), nameof(Start));
        }
    }

    public void Suspend()
    {
        lock (_lock)
        {
            GotoState(_currentStateInstance.Suspend(), nameof(Suspend));
        }
    }

    public void Continue()
    {
        lock (_lock)
        {
            GotoState(_currentStateInstance.Continue(), nameof(Continue));
        }
    }

    public void Disable()
    {
        lock (_lock)
        {
            GotoState(_currentStateInstance.Disable(), nameof(Disable));
        }
    }

    public void Enable()
    {
        lock (_lock)
        {
            GotoState(_currentStateInstance.Enable(), nameof(Enable));
        }
    }

    public void RunAgain()
    {
        lock (_lock)
        {
            GotoState(_currentStateInstance.RunAgain(), nameof(RunAgain));
        }
    }

    /// <summary>
    /// The sender and EventArgs parameters let these methods be attached directly to WebSocket and
    /// file system events.
    /// </summary>
    public void WebsocketConnectionErrorOccurred(object sender, EventArgs e)
    {
        lock (_lock)
        {
            GotoState(_currentStateInstance.OnWebsocketConnectionErrorOccurred(),
                nameof(WebsocketConnectionErrorOccurred));
        }
    }

    public void DoorBellMessageReceived(object sender, EventArgs e)
    {
        lock (_lock)
        {
            GotoState(_currentStateInstance.OnDoorBellMessageReceived(), nameof(DoorBellMessageReceived));
        }
    }

    public void FilesystemChanged(object sender, EventArgs e)
    {
        lock (_lock)
        {
            GotoState(_currentStateInstance.OnFilesystemChanged(), nameof(FilesystemChanged));
        }
    }

    public void UserPermissionsChanged(object sender, EventArgs e)
    {
        lock (_lock)
        {
            GotoState(_currentStateInstance.OnUserPermissionsChanged(), nameof(UserPermissionsChanged));
        }
    }

    public void OnReconnect()
    {
        lock (_lock)
        {
            GotoState(_currentStateInstance.OnReconnect(), nameof(OnReconnect));
        }
    }

    public void OnSyncRunCompleted()
    {
        lock (_lock)
        {
            GotoState(_currentStateInstance.OnSyncRunCompleted(), nameof(OnSyncRunCompleted));
        }
    }

    public void OnSyncRunFailed(Exception e)
    {
        lock (_lock)
        {
            GotoState(_currentStateInstance.OnSyncRunFailed(e), nameof(OnSyncRunFailed));
        }
    }

    public void OnServicesStopped()
    {
        lock (_lock)
        {
            GotoState(_currentStateInstance.OnServicesStopped(), nameof(OnServicesStopped));
        }
    }

    /// <summary>
    /// Leaving Running logs the count and resets it to 0. Entering Running from another state adds
    /// 1. For example, Idle to Running gives 1, Running to Running keeps 1, and Running to
    /// Idle logs 1 then resets.
    /// </summary>
    private void CountSyncRuns(SyncState current, SyncState next)
    {
        if (current != next && current == SyncState.Running)
        {
            _logger.Info($"{nameof(SyncStateMachine)}: Previous sync took {SyncRunCount} sync runs.");
            SyncRunCount = 0;
        }

        if (next == SyncState.Running && current != SyncState.Running) SyncRunCount++;
    }

    /// <summary>
    /// Can be overridden to intercept transitions. CallerMemberName fills trigger with the caller's
    /// name when none is passed.
    /// </summary>
    protected virtual void GotoState(SyncState nextState, [CallerMemberName] string trigger = null)
    {
        GotoStateInternal(nextState, trigger);
    }

    /// <summary>
    /// A new state object is created on every transition, even when the state is unchanged, and it
    /// gets this machine as Machine before State is set. SyncStateChanged handlers therefore
    /// already see the new object as current. The log line reads State before the assignment, so it
    /// shows the old state.
    /// </summary>
    private void GotoStateInternal(SyncState nextState, string trigger)
    {
        IState nextStateInstance = _stateResolver.Create(nextState);
        _currentStateInstance = nextStateInstance;
        _currentStateInstance.Machine = this;

        _logger.Info($"{nameof(SyncStateMachine)} - {trigger}: Processing state change from <{State}> to <{nextState}>.");
        State = nextState;
    }

    private void OnSyncStateChanged(SyncStateInformation oldState, SyncStateInformation nextState)
    {
        SyncStateChanged?.Invoke(oldState, nextState);
    }
}
