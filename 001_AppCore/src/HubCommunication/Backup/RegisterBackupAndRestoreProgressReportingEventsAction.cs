/*
 * Keeps the UI informed about backup and restore. On Execute it sends a snapshot of what is
 * running, then subscribes to state changes and to both progress sources. Later events become hub
 * messages on the channel stored by the last Execute call: progress reports and notices that an
 * operation finished, started, went offline or came back online. The handlers are async void event
 * callbacks, so each one catches and logs its own send failures. The state lists define which
 * states count as running, non-running or offline, and every transition check is a membership test
 * against them.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using App.Core.BackupAndRestore;
using App.Core.BackupAndRestore.ErrorHandling;
using App.Core.BackupAndRestore.StateMachine;
using App.Core.HubCommunication.SignalRBoilerplate;
using Common.Logging;
using Hub.Common.MessageData;
using HubMessageNames = Hub.Common.HubMessageNames;

namespace App.Core.HubCommunication.Backup
{
    public class RegisterBackupAndRestoreProgressReportingEventsAction : IHubAction
    {
        private readonly IBackupAndRestoreStateContext _backupAndRestoreStateContext;
        private readonly ICurrentRestoreSettings _currentRestoreSettings;
        private readonly IBackupProgress _backupProgress;
        private readonly IRestoreProgress _restoreProgress;
        private readonly IErrorController _errorController;
        /// <summary>
        /// Replaced on each Execute call; the handlers always send on the channel from the most
        /// recent call.
        /// </summary>
        private HubActionChannel _channel;
        private readonly ILogger _logger;

        private readonly List<BackupAndRestoreStates> _backupRunningStates = new List<BackupAndRestoreStates>
        {
            BackupAndRestoreStates.BackupRunning,
            BackupAndRestoreStates.BackupInterruptedOffline,
        };

        private readonly List<BackupAndRestoreStates> _restoreRunningStates = new List<BackupAndRestoreStates>
        {
            BackupAndRestoreStates.RestoreRunning,
            BackupAndRestoreStates.RestoreInterruptedOffline,
            BackupAndRestoreStates.RestoreInterruptedByUser
        };

        /// <summary>
        /// This is the union of the backup and restore running lists; a user-interrupted restore
        /// counts as running, not finished.
        /// </summary>
        private readonly List<BackupAndRestoreStates> _runningStates = new List<BackupAndRestoreStates>
        {
            BackupAndRestoreStates.BackupRunning,
            BackupAndRestoreStates.BackupInterruptedOffline,
            BackupAndRestoreStates.RestoreRunning,
            BackupAndRestoreStates.RestoreInterruptedOffline,
            BackupAndRestoreStates.RestoreInterruptedByUser,
        };

        /// <summary>
        /// InitializationErrorOffline is in this list and also in _offlineStates, so a move into it
        /// from a running state counts both as finished and as going offline.
        /// </summary>
        private readonly List<BackupAndRestoreStates> _nonRunningStates = new List<BackupAndRestoreStates>
        {
            BackupAndRestoreStates.Disabled,
            BackupAndRestoreStates.Idle,
            BackupAndRestoreStates.FeatureInitializing,
            BackupAndRestoreStates.WaitingForBackupConfiguration,
            BackupAndRestoreStates.InitializationErrorOffline,
            BackupAndRestoreStates.InitializationErrorUnknown
        };

        private readonly List<BackupAndRestoreStates> _offlineStates = new List<BackupAndRestoreStates>
        {
            BackupAndRestoreStates.BackupInterruptedOffline,
            BackupAndRestoreStates.InitializationErrorOffline,
            BackupAndRestoreStates.RestoreInterruptedOffline,
        };

        public RegisterBackupAndRestoreProgressReportingEventsAction(
            IBackupAndRestoreStateContext backupAndRestoreStateContext,
            ICurrentRestoreSettings currentRestoreSettings,
            IBackupProgress backupProgress,
            IRestoreProgress restoreProgress,
            IErrorController errorController,
            ILogger logger)
        {
            _backupAndRestoreStateContext = backupAndRestoreStateContext;
            _currentRestoreSettings = currentRestoreSettings;
            _backupProgress = backupProgress;
            _restoreProgress = restoreProgress;
            _errorController = errorController;
            _logger = logger;
        }

        public async Task Execute(HubActionChannel channel)
        {
            _channel = channel;

            // The snapshot is sent before subscribing, so a UI that connects mid-run learns at
            // once which operation is active.
            await SendRunningStateMessage();

            // Removing the handlers before adding them means a repeated Execute leaves one
            // subscription per event, instead of stacking duplicates that would send every message
            // twice.
            UnregisterFinalizeReporting();
            UnregisterRestoreReporting();
            UnregisterBackupReporting();

            RegisterFinalizeReporting();
            RegisterRestoreReporting();
            RegisterBackupReporting();
        }

        /// <summary>
        /// Restore and Backup are set only when the matching state is running; when neither runs,
        /// both stay unset and the UI still receives the message.
        /// </summary>
        private async Task SendRunningStateMessage()
        {
            var runningBackupOrRestore = new RegisterBackupAndRestoreEventsResponse();

            if (IsRestoreRunning())
            {
                runningBackupOrRestore.Restore = InitializeRestoreResponse();
            }

            if (IsBackupRunning())
            {
                runningBackupOrRestore.Backup = InitializeBackupResponse();
            }

            await _channel.Send(HubMessageNames.App2Ui.RegisterBackupAndRestoreEventsOnItIsAlreadyRunning, runningBackupOrRestore);
        }

        private void RegisterFinalizeReporting()
        {
            _backupAndRestoreStateContext.BackupAndRestoreStateChanged += OnBackupAndRestoreStateChange;
        }

        private void UnregisterFinalizeReporting()
        {
            _backupAndRestoreStateContext.BackupAndRestoreStateChanged -= OnBackupAndRestoreStateChange;
        }

        /// <summary>
        /// Backup and restore progress share one handler and one message name, so the report itself
        /// does not show which operation it belongs to.
        /// </summary>
        private void RegisterBackupReporting()
        {
            _backupProgress.ProgressChanged += OnProgressChanged;
        }

        private void RegisterRestoreReporting()
        {
            _restoreProgress.ProgressChanged += OnProgressChanged;
        }

        private void UnregisterBackupReporting()
        {
            _backupProgress.ProgressChanged -= OnProgressChanged;
        }

        private void UnregisterRestoreReporting()
        {
            _restoreProgress.ProgressChanged -= OnProgressChanged;
        }

        private RegisterBackupAndRestoreEventsResponse.BackupAndRestoreState InitializeBackupResponse()
        {
            // The ?. operator gives a null name when CurrentBackup is null instead of throwing.
            return new RegisterBackupAndRestoreEventsResponse.BackupAndRestoreState
            {
                Active = true,
                BackupName = _currentRestoreSettings.CurrentBackup?.Name
            };
        }

        private RegisterBackupAndRestoreEventsResponse.BackupAndRestoreState InitializeRestoreResponse()
        {
            return new RegisterBackupAndRestoreEventsResponse.BackupAndRestoreState
            {
                Active = true,
                BackupName = _currentRestoreSettings.CurrentBackup?.Name
            };
        }

        /// <summary>
        /// Because this is async void, an exception escaping it would be raised on the
        /// synchronization context instead of reaching the event's raiser. The try below turns send
        /// failures into a logged warning.
        /// </summary>
        private async void OnProgressChanged(object sender, BackupAndRestoreProgressItem e)
        {
            var response = new BackupRestoreProgressReport
            {
                Bytes = e.CurrentBytes,
                BytesTotal = e.TotalBytes,
                Count = e.CurrentFiles,
                CountTotal = e.TotalFiles
            };

            try
            {
                await _channel.Send(HubMessageNames.App2Ui.BackupRestoreProgressReport, response);
            }
            catch (Exception ex)
            {
                _logger.Warn("Sending backup and restore progress to the UI failed.", ex);
            }
        }

        private async void OnBackupAndRestoreStateChange(BackupAndRestoreStates oldState, BackupAndRestoreStates nextState)
        {
            try
            {
                // The checks are independent ifs, so one transition can send several messages. For
                // example, InitializationErrorOffline to BackupRunning counts as started, which
                // sends a snapshot, and as reconnected, which sends an online notice.
                // BackupRunning to BackupInterruptedOffline matches only IsOffline.
                if (HasBackupOrRestoreFinished(oldState, nextState))
                {
                    // The error flags are read at the moment of the transition, so they reflect
                    // errors recorded during the run that just ended.
                    var response = new BackupOrRestoreFinishedResult
                    {
                        HasBackupErrors = _errorController.HasBackupErrors,
                        HasRestoreErrors = _errorController.HasRestoreErrors
                    };
                    await _channel.Send(HubMessageNames.App2Ui.BackupOrRestoreFinished, response);
                }

                if (HasBackupOrRestoreStarted(oldState, nextState))
                {
                    await SendRunningStateMessage();
                }

                if (HasSwitchedBetweenRestoreAndBackupRunning(oldState, nextState))
                {
                    // A direct switch, such as BackupRunning to RestoreRunning, is reported as the
                    // old operation finishing with default error flags. A fresh snapshot showing
                    // the new operation follows.
                    await _channel.Send(HubMessageNames.App2Ui.BackupOrRestoreFinished, new BackupOrRestoreFinishedResult());
                    await SendRunningStateMessage();
                }

                if (IsOffline(oldState, nextState))
                {
                    await _channel.Send(HubMessageNames.App2Ui.BackupAndRestoreOffline);
                }

                if (HasReconnected(oldState, nextState))
                {
                    await _channel.Send(HubMessageNames.App2Ui.BackupAndRestoreOnline);
                }
            }
            catch (Exception ex)
            {
                _logger.Warn("Sending backup and restore state change to the UI failed.", ex);
            }
        }

        private bool IsRestoreRunning()
        {
            // Each check reads State afresh. These cases match _restoreRunningStates, and the
            // cases in IsBackupRunning match _backupRunningStates.
            switch (_backupAndRestoreStateContext.State)
            {
                case BackupAndRestoreStates.RestoreRunning:
                case BackupAndRestoreStates.RestoreInterruptedOffline:
                case BackupAndRestoreStates.RestoreInterruptedByUser:
                    return true;
                default:
                    return false;
            }
        }

        private bool IsBackupRunning()
        {
            switch (_backupAndRestoreStateContext.State)
            {
                case BackupAndRestoreStates.BackupRunning:
                case BackupAndRestoreStates.BackupInterruptedOffline:
                    return true;
                default:
                    return false;
            }
        }

        private bool HasSwitchedBetweenRestoreAndBackupRunning(BackupAndRestoreStates oldState, BackupAndRestoreStates nextState)
        {
            // Since && binds tighter than ||, this reads as (backup to restore) or (restore to
            // backup). A move within one kind, such as RestoreRunning to RestoreInterruptedByUser,
            // is not a switch.
            return _backupRunningStates.Contains(oldState) && _restoreRunningStates.Contains(nextState) ||
                   _restoreRunningStates.Contains(oldState) && _backupRunningStates.Contains(nextState);
        }

        private bool HasBackupOrRestoreFinished(BackupAndRestoreStates oldState, BackupAndRestoreStates nextState)
        {
            return _runningStates.Contains(oldState) && _nonRunningStates.Contains(nextState);
        }

        private bool HasBackupOrRestoreStarted(BackupAndRestoreStates oldState, BackupAndRestoreStates nextState)
        {
            return _nonRunningStates.Contains(oldState) && _runningStates.Contains(nextState);
        }

        private bool IsOffline(BackupAndRestoreStates oldState, BackupAndRestoreStates nextState)
        {
            // Both sides may be running states: RestoreRunning to RestoreInterruptedOffline counts
            // as going offline, and the reverse move is matched by HasReconnected.
            return _runningStates.Contains(oldState) && _offlineStates.Contains(nextState);
        }

        private bool HasReconnected(BackupAndRestoreStates oldState, BackupAndRestoreStates nextState)
        {
            return _offlineStates.Contains(oldState) && _runningStates.Contains(nextState);
        }
    }
}
