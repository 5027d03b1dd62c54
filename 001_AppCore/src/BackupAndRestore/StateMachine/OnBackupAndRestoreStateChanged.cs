/*
 * Callback for state changes that receives the previous state and the next state.
 */
namespace App.Core.BackupAndRestore.StateMachine
{
    public delegate void OnBackupAndRestoreStateChanged(BackupAndRestoreStates oldState, BackupAndRestoreStates nextState);
}
