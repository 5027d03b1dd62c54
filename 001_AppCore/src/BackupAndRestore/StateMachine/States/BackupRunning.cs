using System.Net;
using System.Net.Sockets;
using Common.Adapter;
using Common.Logging;

namespace App.Core.BackupAndRestore.StateMachine.States;

/// <summary>
/// State entered while a backup runs. It starts the backup on a background task and leaves exactly
/// once, to a state chosen by how the backup ended. Abort, DisableFeature and a requested restore
/// only record a reason and cancel; the leaving happens on the backup task.
/// </summary>
public class BackupRunning(IBackupWorker backupWorker, ICancellationTokenSourceFactory ctsFactory, ITask taskFactory, IBackupSettingsJson settings, ILogger logger) : IState
{
    private enum CancellationReasons
    {
        None,
        DisableFeature,
        Abort,
        Restore
    }

    /// <summary>
    /// Must be set before cancelling, because the cancelled task reads it to pick the next state.
    /// </summary>
    private CancellationReasons _cancellationReason = CancellationReasons.None;

    private readonly ICancellationTokenSource _cts = ctsFactory.New();

    public IBackupAndRestoreStateContext? Context { get; set; }

    public void Enter()
    {
        taskFactory.Run(Backup);
    }

    public async Task Backup()
    {
        try
        {
            await backupWorker.Execute(_cts.Token);
            HandleBackupEnd();
        }
        catch (Exception e) when (e is WebException or SocketException or TimeoutException)
        {
            Leave(BackupAndRestoreStates.BackupInterruptedOffline);
        }
        catch (OperationCanceledException)
        {
            HandleCancellation();
        }
        catch (Exception e)
        {
            logger.Error("An unexpected exception was caught in BackupRunning.", e);
            HandleBackupEnd();
        }
    }

    public void EnableFeature()
    {
    }

    public void DisableFeature()
    {
        Cancel(CancellationReasons.DisableFeature);
    }

    /// <summary>
    /// A restore takes over: the backup stops and the restore starts.
    /// </summary>
    public void RequestRestore()
    {
        Cancel(CancellationReasons.Restore);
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
        Cancel(CancellationReasons.Abort);
    }

    private void Cancel(CancellationReasons reason)
    {
        _cancellationReason = reason;
        _cts.Cancel();
    }

    private void HandleCancellation()
    {
        switch (_cancellationReason)
        {
            case CancellationReasons.DisableFeature:
                Leave(BackupAndRestoreStates.Disabled);
                return;
            case CancellationReasons.Restore:
                Leave(BackupAndRestoreStates.RestoreRunning);
                return;
            case CancellationReasons.Abort:
                HandleBackupEnd();
                return;
            default:
                // A cancellation no caller asked for ends the run like any other.
                HandleBackupEnd();
                return;
        }
    }

    private void HandleBackupEnd()
    {
        Leave(settings.HasConfiguredBackup
            ? BackupAndRestoreStates.Idle
            : BackupAndRestoreStates.WaitingForBackupConfiguration);
    }

    private void Leave(BackupAndRestoreStates nextState)
    {
        _cts.Dispose();
        Context!.GotoState(nextState);
    }
}
