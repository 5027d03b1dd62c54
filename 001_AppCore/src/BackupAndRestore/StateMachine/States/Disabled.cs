namespace App.Core.BackupAndRestore.StateMachine.States;

/// <summary>
/// The feature is off; only enabling it leaves this state.
/// </summary>
public class Disabled : IState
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
