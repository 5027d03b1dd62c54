namespace App.Core.BackupAndRestore.StateMachine.States;

/// <summary>
/// The user paused a restore; its partial data stays until Continue runs it again. Aborting or
/// disabling ends it as RestoreRunning would: the restore worker cleans up first.
/// </summary>
public class RestoreInterruptedByUser(IRestoreWorker restoreWorker, IBackupSettingsJson settings, IMissedBackupChecker missedBackupChecker) : IState
{
    public IBackupAndRestoreStateContext? Context { get; set; }

    public void Enter()
    {
    }

    public void EnableFeature()
    {
    }

    public void DisableFeature()
    {
        restoreWorker.Cleanup();
        Context!.GotoState(BackupAndRestoreStates.Disabled);
    }

    public void RequestRestore()
    {
    }

    public void RequestBackup()
    {
    }

    public void Pause()
    {
    }

    public void Continue()
    {
        Context!.GotoState(BackupAndRestoreStates.RestoreRunning);
    }

    public void Abort()
    {
        restoreWorker.Cleanup();
        Context!.GotoState(RestoreEnd.NextState(settings, missedBackupChecker));
    }
}
