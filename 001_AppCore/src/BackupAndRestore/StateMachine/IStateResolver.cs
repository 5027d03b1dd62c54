/*
 * Returns the state object for a given state value.
 */
namespace App.Core.BackupAndRestore.StateMachine
{
    public interface IStateResolver
    {
        IState Create(BackupAndRestoreStates state);
    }
}
