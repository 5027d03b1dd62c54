/*
 * Runs a restore as one state of the backup-and-restore state machine. Enter stamps the start time
 * and hands Restore to the task runner. Pause, Abort and DisableFeature each record why they stop
 * the run and then cancel the shared token source. When the worker finishes, fails or is
 * cancelled, the outcome picks the next state, and leaving disposes the token source before
 * control passes to the context. Enable, restore, backup and continue requests do nothing while
 * the restore runs.
 */
using System;
using System.Threading.Tasks;
using Common;
using Common.Exceptions;
using Common.Logging;
using Common.Adapter;
using Core.API;

namespace App.Core.BackupAndRestore.StateMachine.States;

public class RestoreRunning(IRestoreWorker restoreWorker, ICancellationTokenSourceFactory ctsFactory, ITask taskFactory, IBackupSettingsJson settings, ILogger logger, IMissedBackupChecker missedBackupChecker, StateMachineInfo info, IDateTimeFactory dateTimeFactory) : IState
{
    /// <summary>
    /// Records which request cancelled the token, so the cancellation handler can tell a pause from
    /// an abort or a disable; None means no request was recorded.
    /// </summary>
    private enum CancellationReasons
    {
        None,
        DisableFeature,
        Pause,
        Abort
    }

    private CancellationReasons _cancellationReason = CancellationReasons.None;

    private readonly IRestoreWorker _restoreWorker = restoreWorker;
    private readonly ITask _taskFactory = taskFactory;
    private readonly IBackupSettingsJson _settings = settings;
    private readonly ILogger _logger = logger;
    private readonly IMissedBackupChecker	_missedBackupChecker = missedBackupChecker;
    /// <summary>
    /// One token source per state instance, created when the state is constructed and disposed on
    /// leaving.
    /// </summary>
    private readonly ICancellationTokenSource _cts = ctsFactory.New();

    private readonly StateMachineInfo _info = info;
    private readonly IDateTimeFactory _dateTimeFactory = dateTimeFactory;

    public IBackupAndRestoreStateContext? Context { get; set; }

    public void Enter()
    {
        _info.LastRestoreStart = _dateTimeFactory.Now;
        _taskFactory.Run(Restore);
    }

    public void EnableFeature()
    {
    }

    public void DisableFeature()
    {
        // The reason is set before Cancel because the handler reads it when the worker's
        // cancellation exception arrives.
        _cancellationReason = CancellationReasons.DisableFeature;
        _cts.Cancel();
    }

    public void RequestRestore()
    {
    }

    public void RequestBackup()
    {
    }

    public void Pause()
    {
        _cancellationReason = CancellationReasons.Pause;
        _cts.Cancel();
    }

    public void Continue()
    {
    }

    public void Abort()
    {
        _cancellationReason = CancellationReasons.Abort;
        _cts.Cancel();
    }

	/// <summary>
	/// Insufficient storage, web, socket and timeout failures move to the offline interruption
	/// state. Insufficient disk space and unexpected errors end the restore the same way as a
	/// success, the latter after logging.
	/// </summary>
	public async Task Restore()
    {
        var ct = _cts.Token;
        try
        {
            await _restoreWorker.Execute(ct);
            HandleRestoreEnd();
        }
        catch (InsufficientStorageException)
        {
            Leave(BackupAndRestoreStates.RestoreInterruptedOffline);
        }
        catch (System.Net.WebException)
        {
            Leave(BackupAndRestoreStates.RestoreInterruptedOffline);
        }
        catch (System.Net.Sockets.SocketException)
        {
            Leave(BackupAndRestoreStates.RestoreInterruptedOffline);
        }
        catch (TimeoutException)
        {
            Leave(BackupAndRestoreStates.RestoreInterruptedOffline);
        }
        catch (OperationCanceledException)
        {
            HandleCancellation();
        }
        catch (InsufficientDiskSpaceException)
        {
            HandleRestoreEnd();
        }
        catch (Exception e)
        {
            _logger.Error("An unexpected exception was caught in RestoreRunning.", e);
            HandleRestoreEnd();
        }
    }

    /// <summary>
    /// With reason None this returns without leaving, so the state machine stays in RestoreRunning.
    /// </summary>
    private void HandleCancellation()
    {
        switch (_cancellationReason)
        {
            default:
                return;
            //The exception is the result of the user deactivating the feature. The partially restored data needs to be deleted.
            case CancellationReasons.DisableFeature:
                _restoreWorker.Cleanup();
                Leave(BackupAndRestoreStates.Disabled);
                return; 
            case CancellationReasons.Abort:
                HandleRestoreEnd();
                return;
            case CancellationReasons.Pause:
                Leave(BackupAndRestoreStates.RestoreInterruptedByUser);
                return;
        }
    }

    /// <summary>
    /// Normal end: the restore worker cleans up, then the next state depends on whether a backup is
    /// configured and whether one was missed; a missed backup runs at once.
    /// </summary>
    private void HandleRestoreEnd()
    {
        _restoreWorker.Cleanup();

        // Example: a configured and missed backup gives BackupRunning, a configured backup that
        // was not missed gives Idle, and no configured backup gives WaitingForBackupConfiguration.
        var nextState = _settings.HasConfiguredBackup
            ? (_missedBackupChecker.BackupWasMissed()
                ? BackupAndRestoreStates.BackupRunning
                : BackupAndRestoreStates.Idle)
            : BackupAndRestoreStates.WaitingForBackupConfiguration;
        Leave(nextState);
    }

    private void Leave(BackupAndRestoreStates nextState)
    {
        // Dispose comes before GotoState, so the token source is released before control passes to
        // the context.
        _cts.Dispose();
        Context!.GotoState(nextState);
    }
}
