namespace App.Core.BackupAndRestore.StateMachine.States;

/// <summary>
/// A backup is configured and nothing runs. The schedule's timer runs only in this state, so a
/// scheduled backup starts from here; a backup that came due during a restore is caught up when the
/// restore ends.
/// </summary>
public class Idle(IAutomaticBackupScheduler scheduler) : IState
{
    public IBackupAndRestoreStateContext? Context { get; set; }

    public void Enter()
    {
        // Every exit path goes through Leave, which removes the handler and stops the timer.
        scheduler.ScheduledBackupRequested += SchedulerOnScheduledBackupRequested;
        scheduler.Initialize();
    }

    private void SchedulerOnScheduledBackupRequested(object? sender, EventArgs e)
    {
        Leave(BackupAndRestoreStates.BackupRunning);
    }

    public void EnableFeature()
    {
    }

    public void DisableFeature()
    {
        Leave(BackupAndRestoreStates.Disabled);
    }

    public void RequestRestore()
    {
        Leave(BackupAndRestoreStates.RestoreRunning);
    }

    public void RequestBackup()
    {
        Leave(BackupAndRestoreStates.BackupRunning);
    }

    public void Pause()
    {
    }

    public void Continue()
    {
    }

    public void Abort()
    {
    }

    private void Leave(BackupAndRestoreStates nextState)
    {
        scheduler.ScheduledBackupRequested -= SchedulerOnScheduledBackupRequested;
        scheduler.Uninitialize();
        Context!.GotoState(nextState);
    }
}
