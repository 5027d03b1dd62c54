/*
 * Hosts the backup and restore state machine. It exposes the current state, switches states
 * through GotoState, and raises events when the state or a property changes. Its command methods
 * share their names with IState, and the state change event reports both the old and the next
 * state.
 */
using System.ComponentModel;

namespace App.Core.BackupAndRestore.StateMachine
{
    public interface IBackupAndRestoreStateContext
    {
        event OnBackupAndRestoreStateChanged BackupAndRestoreStateChanged;

        event PropertyChangedEventHandler PropertyChanged;

        BackupAndRestoreStates State { get; }

        void Initialize();

        void GotoState(BackupAndRestoreStates nextState);

        void EnableFeature();

        void DisableFeature();

        void Continue();

        void Pause();

        void RequestRestore();

        void Abort();

        void RequestBackup();
    }
}
