/*
 * One state of the backup and restore machine. It holds its context, has an Enter step, and reacts
 * to the same commands the context offers.
 */
namespace App.Core.BackupAndRestore.StateMachine
{
    public interface IState
    {
        IBackupAndRestoreStateContext Context { get; set; }

        void Enter();

        void EnableFeature();

        void DisableFeature();

        void RequestRestore();

        void RequestBackup();

        void Pause();

        void Continue();

        void Abort();
    }
}
