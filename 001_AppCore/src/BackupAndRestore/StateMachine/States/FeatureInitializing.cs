using System.Net;
using System.Net.Sockets;
using Common.Adapter;
using Common.Logging;

namespace App.Core.BackupAndRestore.StateMachine.States;

/// <summary>
/// Initializes the feature on a background task and leaves once: to Idle or, with no backup
/// configured, to WaitingForBackupConfiguration; to an initialization error state on failure. A
/// DisableFeature meanwhile leaves to Disabled at once, and the initialization's end then leaves
/// nothing.
/// </summary>
public class FeatureInitializing(IFeatureInitializer featureInitializer, IBackupSettingsJson settings, ITask taskFactory, ILogger logger) : IState
{
    private int _hasLeft;

    public IBackupAndRestoreStateContext? Context { get; set; }

    public void Enter()
    {
        taskFactory.Run(Initialize);
    }

    private async Task Initialize()
    {
        BackupAndRestoreStates nextState;
        try
        {
            await featureInitializer.Initialize();
            nextState = settings.HasConfiguredBackup
                ? BackupAndRestoreStates.Idle
                : BackupAndRestoreStates.WaitingForBackupConfiguration;
        }
        catch (Exception e) when (e is WebException or SocketException or TimeoutException)
        {
            logger.Warn("Backup and restore could not be initialized while offline.", e);
            nextState = BackupAndRestoreStates.InitializationErrorOffline;
        }
        catch (Exception e)
        {
            logger.Error("Backup and restore could not be initialized.", e);
            nextState = BackupAndRestoreStates.InitializationErrorUnknown;
        }

        Leave(nextState);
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

    private void Leave(BackupAndRestoreStates nextState)
    {
        if (Interlocked.Exchange(ref _hasLeft, 1) == 1) return;

        Context!.GotoState(nextState);
    }
}
