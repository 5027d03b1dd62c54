using Core.Services;

namespace App.Core.BackupAndRestore.StateMachine.States;

/// <summary>
/// The offline states wait for the connection to come back and then go on where they stopped.
/// Every exit goes through Leave, which stops the waiting, so a later reconnect cannot move the
/// machine from a state already left.
/// </summary>
public abstract class OfflineState(IInternetConnectionTester internetConnectionTester, BackupAndRestoreStates stateOnReconnect) : IState
{
    public IBackupAndRestoreStateContext? Context { get; set; }

    public void Enter()
    {
        // The handler is attached before waiting begins so that an early reconnect is not missed.
        internetConnectionTester.OnReconnect += OnReconnect;
        internetConnectionTester.BeginWaitingForReconnect();
    }

    private void OnReconnect()
    {
        Leave(stateOnReconnect);
    }

    public void EnableFeature()
    {
    }

    public virtual void DisableFeature()
    {
        Leave(BackupAndRestoreStates.Disabled);
    }

    public virtual void RequestRestore()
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

    public virtual void Abort()
    {
    }

    protected void Leave(BackupAndRestoreStates nextState)
    {
        internetConnectionTester.OnReconnect -= OnReconnect;
        internetConnectionTester.CancelWaitingForReconnect();
        Context!.GotoState(nextState);
    }
}
