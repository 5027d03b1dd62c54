namespace App.Core.BackupAndRestore.StateMachine.States;

/// <summary>
/// Initialization failed for a reason other than a lost connection; enabling the feature again
/// retries it.
/// </summary>
public class InitializationErrorUnknown : IState
{
    public IBackupAndRestoreStateContext? Context { get; set; }

    public void Enter()
    {
    }

    public void EnableFeature()
    {
        Context!.GotoState(BackupAndRestoreStates.FeatureInitializing);
    }

    public void DisableFeature()
    {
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
    }

    public void Abort()
    {
    }
}
