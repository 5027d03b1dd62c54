/*
 * Tracks the backup-and-restore state and the state object currently in charge, forwarding every
 * command to that object. GotoState gets a new state object from the resolver, records it as
 * current, links it back to this context and calls Enter. The public State value changes only
 * after Enter returns, and only if no newer transition has replaced that object. A change raises
 * PropertyChanged first, then BackupAndRestoreStateChanged. Commands dereference the current
 * object, so Initialize must run first.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using App.Core.BackupAndRestore.Exceptions;
using Common.Adapter;
using Common.Logging;

namespace App.Core.BackupAndRestore.StateMachine
{
    public class BackupAndRestoreStateContext : IBackupAndRestoreStateContext, INotifyPropertyChanged
    {
        private readonly IStateResolver _stateResolver;
        private readonly ILogger _logger;
        private readonly ISpinWait _spinWait;
        private BackupAndRestoreStates _state;
        private IState _currentStateInstance;
        private readonly object _stateLock = new object();

        public event OnBackupAndRestoreStateChanged BackupAndRestoreStateChanged;
        public event PropertyChangedEventHandler PropertyChanged;

        public BackupAndRestoreStates State
        {
            get => _state;
            set
            {
                // Assigning the same value raises no events.
                if (_state == value)
                {
                    return;
                }

                var previousState = _state;
                _state = value;
                OnPropertyChanged();
                BackupAndRestoreStateChanged?.Invoke(previousState, _state);
            }
        }


        public BackupAndRestoreStateContext(IStateResolver stateResolver, ILogger logger, ISpinWait spinWait)
        {
            _stateResolver = stateResolver;
            _logger = logger;
            _spinWait = spinWait;
        }

        public void Initialize()
        {
            GotoState(BackupAndRestoreStates.Disabled);
        }


        public void GotoState(BackupAndRestoreStates nextState)
        {
            var stateInstance = _stateResolver.Create(nextState);
            lock (_stateLock)
            {
                // The new object is made current before Enter, so commands and nested GotoState
                // calls made during Enter reach it.
                _currentStateInstance = stateInstance;
            }
            // Set before Enter so the state can call back into this context, for example to start
            // the next transition.
            stateInstance.Context = this;
            _logger.Info(
                $"{nameof(BackupAndRestoreStateContext)}: Processing state change from <{State}> to <{nextState}>.");
            stateInstance.Enter();
            lock (_stateLock)
            {
                // If Enter of A calls GotoState(B), B becomes current and State becomes B; this
                // check then fails for A, so the older transition cannot overwrite B.
                if (_currentStateInstance == stateInstance)
                {
                    State = nextState;
                }
            }
        }

        public void EnableFeature()
        {
            _currentStateInstance.EnableFeature();
        }

        public void DisableFeature()
        {
            _currentStateInstance.DisableFeature();

            // wait until state machine is in disabled state
            _spinWait.SpinUntil(() => _state == BackupAndRestoreStates.Disabled, TimeSpan.FromSeconds(8));
            // SpinUntil can return on timeout, so the state is read again here.
            if (_state != BackupAndRestoreStates.Disabled)
            {
                throw new BackupAndRestoreStateContextNotRespondingException(
                    "Disable not completed within 8 seconds");
            }
        }

        public void Continue()
        {
            _currentStateInstance.Continue();
        }

        public void Pause()
        {
            _currentStateInstance.Pause();
        }

        public void RequestRestore()
        {
            _currentStateInstance.RequestRestore();
        }

        public void Abort()
        {
            _currentStateInstance.Abort();
        }

        public void RequestBackup()
        {
            _currentStateInstance.RequestBackup();
        }

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
