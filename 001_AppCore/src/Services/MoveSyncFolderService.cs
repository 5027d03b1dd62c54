/*
 * Moves the user's sync folder to a new path and, in the interactive flow, reports progress and
 * shows the outcome. HandleMoveProcess sums the weight of all synced entries, attaches handlers to
 * the IO service's copy events, and runs the move strategy chosen for the two paths. It then
 * detaches them and evaluates the result: Success and FailedToDeleteOldFolder persist the new path
 * and refresh the shortcut and Office cloud storage registration, and every listed state shows a
 * dialog. ExecuteSyncFolderMove runs the same strategy without progress or dialogs. The weight
 * fields are shared between a run and the copy handlers, which map copy progress into the band
 * from 10 to 60.
 */
using System;
using System.Collections.Generic;
using App.Core.HubCommunication;
using App.Core.IPC;
using App.Core.Services.MoveStrategies;
using Common.DB.Models;
using Common.Enumerations;
using Common.Logging;
using Common.Services.ExplorerService;
using Common.Services.ShortcutService;
using Common.Services.ShortcutService.ShortcutInformation;
using Common.UserManagement;
using Core.DB;
using Core.Services;
using Hub.Common.MessageData.MessageBox;

namespace App.Core.Services
{
    public class MoveSyncFolderService : IMoveSyncFolderService
    {
        private readonly IUserCache _userCache;
        private readonly IShortcutService _shortcutService;
        private readonly IUserFromDatabaseService _userFromDatabaseService;
        private readonly IFsWeightService _fsWeightService;
        private readonly IIoService _ioService;
        private readonly IOfficeCloudStorageService _officeCloudStorageService;
        private readonly IShortcutCreationInformationService _shortcutCreationInformationService;
        private readonly IProcessKiller _processKiller;
        private readonly ILogger _logger;
        private readonly ISyncFolderMoveStrategySelector _folderMoveStrategySelector;
        private readonly ILocalSnapshotRepository _localSnapshotRepository;
        private readonly IAppToSyncCommunicator _appToSyncCommunicator;
        private readonly IAppToUiCommunicator _appToUiCommunicator;
        /// <summary>
        /// Running sum of the weights of entries copied in the current run; reset to zero by each
        /// entry point and increased only by the copy event handlers.
        /// </summary>
        private long _weightCopied;
        /// <summary>
        /// Denominator for copy progress, set only in HandleMoveProcess; ExecuteSyncFolderMove
        /// neither sets it nor attaches the handlers that read it.
        /// </summary>
        private long _totalWeightToMove;

        /// <summary>
        /// Percent values raised on OnProgressChanged: copy progress lands between 10 and 60, 60 is
        /// raised once the strategy returns, 80 after the user is saved and 100 when finalizing
        /// ends.
        /// </summary>
        private const int ProgressAfterDisableSyncFeature = 10;
        private const int ProgressMaxAfterMove = 60;
        private const int ProgressAfterUpdatingUser = 80;
        private const int ProgressFinish = 100;

        /// <summary>
        /// Width of the copy band in percent points: a copy fraction of 1.0 adds 50 to the base of
        /// 10.
        /// </summary>
        private const double CopyProgressMax = 50;

        public MoveSyncFolderService(ILogger logger, IUserCache userCache,
            IShortcutService shortcutService, IUserFromDatabaseService userFromDatabaseService,
            IFsWeightService fsWeightService, IIoService ioService, IOfficeCloudStorageService officeCloudStorageService,
            IShortcutCreationInformationService shortcutCreationInformationService, IProcessKiller processKiller,
            ISyncFolderMoveStrategySelector folderMoveStrategySelector, ILocalSnapshotRepository localSnapshotRepository,
            IAppToSyncCommunicator appToSyncCommunicator, IAppToUiCommunicator appToUiCommunicator)
        {
            _logger = logger;
            _userCache = userCache;
            _shortcutService = shortcutService;
            _userFromDatabaseService = userFromDatabaseService;
            _fsWeightService = fsWeightService;
            _ioService = ioService;
            _officeCloudStorageService = officeCloudStorageService;
            _shortcutCreationInformationService = shortcutCreationInformationService;
            _processKiller = processKiller;
            _folderMoveStrategySelector = folderMoveStrategySelector;
            _localSnapshotRepository = localSnapshotRepository;
            _appToSyncCommunicator = appToSyncCommunicator;
            _appToUiCommunicator = appToUiCommunicator;
        }

        /// <summary>
        /// Runs the move without progress tracking or result dialogs and returns the outcome. If
        /// the strategy throws, the result stays FailedToCopyOldFolder.
        /// </summary>
        public SyncFolderMoveState ExecuteSyncFolderMove(string newPath)
        {
            _logger.Info("MoveSyncFolder: Start HandleMoveProcess");
            _weightCopied = 0;
            Console.WriteLine("started Move Process");
            var currentInMemoryUser = _userCache.GetCurrentUser();
            // Runs outside the try, so an exception from reading the user or restarting Explorer
            // reaches the caller instead of being logged.
            RestartExplorerIfNecessary(currentInMemoryUser);
            var result = SyncFolderMoveState.FailedToCopyOldFolder;

            try
            {
                result = PerformMove(currentInMemoryUser.SyncFolderPath, newPath);

                _logger.Info($"MoveSyncFolder: Finish HandleMoveProcess. Result: {result}");
            }
            catch (Exception e)
            {
                _logger.Error("MoveSyncFolder failed:", e);
            }

            return result;
        }

        public void HandleMoveProcess(string newPath)
        {
            _logger.Info("MoveSyncFolder: Start HandleMoveProcess");
            _weightCopied = 0;
            Console.WriteLine("started Move Process");
            try
            {
                var currentInMemoryUser = _userCache.GetCurrentUser();
                // The total is computed before the handlers are attached, so every copy event
                // divides by a value already set for this run.
                SetTotalWeightToMove();
                RestartExplorerIfNecessary(currentInMemoryUser);
                StartTrackingCopyProgress();
                // SyncFolderPath is read before any update, so it is still the old folder here and
                // in the dialogs raised for failed states.
                var syncFolderMoveState = PerformMove(currentInMemoryUser.SyncFolderPath, newPath);
                // Raised for every result, success or not, before the handlers are detached and
                // the outcome is evaluated.
                RaiseProgressChanged(ProgressMaxAfterMove);
                EndTrackingCopyProgress();
                EvaluateSyncFolderMoveState(syncFolderMoveState, newPath, currentInMemoryUser);

                _logger.Info($"MoveSyncFolder: Finish HandleMoveProcess. Result: {syncFolderMoveState}");
            }
            catch (Exception e)
            {
                // Any exception ends the run here: it is logged and the remaining steps are
                // skipped.
                _logger.Error("MoveSyncFolder failed:", e);
            }
        }

        /// <summary>
        /// Lets the selector pick a strategy for the pair of paths and returns its state unchanged;
        /// exceptions from either call propagate to the entry point.
        /// </summary>
        private SyncFolderMoveState PerformMove(string oldPath, string newPath)
        {
            var strategy = _folderMoveStrategySelector.CreateBestStrategy(oldPath, newPath);
            return strategy.Execute(oldPath, newPath);
        }

        /// <summary>
        /// Translates a move state into a dialog reason and sends it with the given parameters to
        /// the UI side; states not listed fall back to the copy-failed dialog.
        /// </summary>
        private void ShowMessageForSyncFolderMoveState(SyncFolderMoveState moveResult, params string[] parameters)
        {
            DialogReason moveErrorReason = moveResult switch {
                    SyncFolderMoveState.FailedToCopyOldFolder => DialogReason.MOVE_SYNC_FOLDER_COPY_FAILED,
                    SyncFolderMoveState.FailedToDeleteOldFolder => DialogReason.MOVE_SYNC_FOLDER_DELETE_OLD_SYNC_FOLDER_FAILED,
                    SyncFolderMoveState.FolderNotWritable => DialogReason.MOVE_SYNC_FOLDER_NO_WRITE_AND_DELETE_PERMISSION,
                    SyncFolderMoveState.BlocklistCollision => DialogReason.MOVE_SYNC_FOLDER_ENTRY_BLOCKLIST_COLLISION,
                    SyncFolderMoveState.WarningNoHardDriveDetected => DialogReason.MOVE_SYNC_FOLDER_WARNING_NO_HARD_DRIVE_DETECTED,
                    SyncFolderMoveState.Success => DialogReason.MOVE_SYNC_FOLDER_SUCCESS,
                    _ => DialogReason.MOVE_SYNC_FOLDER_COPY_FAILED
                };

            _appToUiCommunicator.SendShowErrorWindow(moveErrorReason, parameters);
            // Sync is re-enabled after every dialog this method sends, whatever the outcome.
            _appToSyncCommunicator.EnableSync();
        }

        private void EvaluateSyncFolderMoveState(SyncFolderMoveState syncFolderMoveState, string newPath, InMemoryUser currentInMemoryUser)
        {
            // Success and FailedToDeleteOldFolder both lead to finalization; the other listed
            // states leave the user's path unchanged and only show a dialog with the paths its
            // text needs. A state matched by no case shows no dialog and does not re-enable sync.
            switch (syncFolderMoveState)
            {
                case SyncFolderMoveState.Success or SyncFolderMoveState.FailedToDeleteOldFolder:
                    FinalizeSyncFolderMove(newPath, currentInMemoryUser);
                    ShowMessageForSyncFolderMoveState(syncFolderMoveState);
                    break;
                case SyncFolderMoveState.BlocklistCollision or SyncFolderMoveState.WarningNoHardDriveDetected:
                    // Blocklist and missing-drive dialogs get the old folder path, since
                    // finalization has not run and SyncFolderPath is unchanged.
                    ShowMessageForSyncFolderMoveState(syncFolderMoveState, currentInMemoryUser.SyncFolderPath);
                    break;
                case SyncFolderMoveState.FolderNotWritable:
                    ShowMessageForSyncFolderMoveState(syncFolderMoveState, newPath);
                    break;
                case SyncFolderMoveState.FailedToCopyOldFolder:
                    // The copy-failed dialog receives both the old and the new path, in that
                    // order.
                    ShowMessageForSyncFolderMoveState(syncFolderMoveState, currentInMemoryUser.SyncFolderPath, newPath);
                    break;
            }
        }

        /// <summary>
        /// Order drives progress: the user update raises 80, and 100 is raised only after the
        /// shortcut and the Office cloud storage registration are refreshed.
        /// </summary>
        private void FinalizeSyncFolderMove(string newPath, InMemoryUser currentInMemoryUser)
        {
            UpdateCurrentUser(newPath, currentInMemoryUser);
            // The shortcut is updated only if it exists, using freshly built creation information.
            _shortcutService.UpdateIfExists(_shortcutCreationInformationService.GetShortcutCreationInformation());
            _officeCloudStorageService.RegisterOrUpdate();
            RaiseProgressChanged(ProgressFinish);
        }

        private void SetTotalWeightToMove()
        {
            _totalWeightToMove = GetTotalWeightToMove();
            _logger.Info($"MoveSyncFolder: TotalWeightToMove : {_totalWeightToMove}");
        }

        /// <summary>
        /// Explorer is restarted only when team folder sync is enabled for the user, and in both
        /// entry points before the strategy runs.
        /// </summary>
        private void RestartExplorerIfNecessary(InMemoryUser currentInMemoryUser)
        {
            if (currentInMemoryUser.IsTeamFolderSyncEnabled)
            {
                _processKiller.RestartExplorer();
            }
        }

        /// <summary>
        /// Detaching must use the same delegates; EndTrackingCopyProgress removes exactly these
        /// two.
        /// </summary>
        private void StartTrackingCopyProgress()
        {
            _ioService.FileCopiedEvent += FileCopiedEventHandler;
            _ioService.FolderCopiedEvent += FolderCopiedEventHandler;
        }

        private void EndTrackingCopyProgress()
        {
            _ioService.FileCopiedEvent -= FileCopiedEventHandler;
            _ioService.FolderCopiedEvent -= FolderCopiedEventHandler;
        }

        private void UpdateCurrentUser(string newPath, InMemoryUser currentInMemoryUser)
        {
            // The in-memory user is changed first, then written to the database, and the sync side
            // is told to reload user data.
            currentInMemoryUser.SyncFolderPath = newPath;
            _userFromDatabaseService.UpdateDatabaseUserBy(currentInMemoryUser);
            _appToSyncCommunicator.UpdateUserData();
            RaiseProgressChanged(ProgressAfterUpdatingUser);
        }

        /// <summary>
        /// Builds a (size, isFile) pair per synced local member, lets the weight service turn them
        /// into one copy weight, then adds a single folder weight on top.
        /// </summary>
        private long GetTotalWeightToMove()
        {
            var fileSizesAndDir = new List<Tuple<long, bool>>();
            foreach (LocalMember localMember in _localSnapshotRepository.GetSynced())
            {
                fileSizesAndDir.Add(new Tuple<long, bool>(localMember.Size, localMember.IsFile));
            }

            return _fsWeightService.GetWeightToCopy(fileSizesAndDir) + _fsWeightService.GetWeightOfFolder();
        }

        /// <summary>
        /// Each copied file adds the weight of its size and each copied folder adds one folder
        /// weight, matching how the total was built.
        /// </summary>
        private void FileCopiedEventHandler(object sender, FileCopiedEventArgs args)
        {
            _weightCopied += _fsWeightService.GetWeightOfFile(args.Size);
            ReportCopyProgress();
        }

        private void FolderCopiedEventHandler(object sender, FolderCopiedEventArgs args)
        {
            _weightCopied += _fsWeightService.GetWeightOfFolder();
            ReportCopyProgress();
        }

        /// <summary>
        /// Exceptions from computing or raising progress are logged at debug level and swallowed,
        /// so a failing subscriber does not abort the copy that raised the event.
        /// </summary>
        private void ReportCopyProgress()
        {
            try
            {
                int progressToShow = CalculateProgressToShow();
                RaiseProgressChanged(progressToShow);
            }
            catch (Exception e)
            {
                _logger.Debug("Failed RaiseProgressChangedOnCopy", e);
            }
        }

        /// <summary>
        /// Example: 100 of 200 weight copied gives 0.5, mapped to 10 + 0.5 × 50 = 35; the double is
        /// truncated to int.
        /// </summary>
        private int CalculateProgressToShow()
        {
            return (int)ApplyCopyProgressCap(MapCopyProgressToTotalProgress(CalculateCopyProgress()));
        }

        /// <summary>
        /// Values above 60 become 59, so copy events alone never reach the 60 raised after the
        /// move, while exactly 60 passes through. Example: 220 of 200 gives 1.1, mapped to 65,
        /// capped to 59.
        /// </summary>
        private static double ApplyCopyProgressCap(double totalProgress)
        {
            return totalProgress > ProgressMaxAfterMove ? ProgressMaxAfterMove - 1 : totalProgress;
        }

        private static double MapCopyProgressToTotalProgress(double copyProgress)
        {
            // copy progress: 10% to 60% of total progress
            const int minCopyProgress = ProgressAfterDisableSyncFeature;
            return minCopyProgress + copyProgress * CopyProgressMax;
        }

        /// <summary>
        /// Double division of the two longs; the result exceeds 1.0 when more weight is copied than
        /// was counted up front.
        /// </summary>
        private double CalculateCopyProgress()
        {
            return _weightCopied / (double) _totalWeightToMove;
        }

        /// <summary>
        /// Invoked synchronously on the calling thread, which during copying is whichever thread
        /// raises the IO service's copy events.
        /// </summary>
        public event ProgressChanged? OnProgressChanged;

        private void RaiseProgressChanged(int percent)
        {
            OnProgressChanged?.Invoke(this, percent);
        }
    }
}
