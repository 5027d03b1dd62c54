/*
 * Runs one full import from a loaded device and reports each outcome through the state holder. The
 * steps run in a fixed order: record the device, reject locked phones, list importable files,
 * remove duplicates, pick the import folder, keep only new or changed items, and check disk space.
 * Each step that finds nothing to do sets its own state and returns early. When the checks pass, a
 * cancellation token source is stored, the state moves to ImportInProgress, and the transfer
 * manager copies the files. Its result status is then mapped to a final process state. Temp files
 * are cleaned on every exit, and any unexpected exception becomes ImportFatalError.
 */
using App.Core.CameraUpload.Models;
using Common.Extensions;
using Common.Logging;

namespace App.Core.CameraUpload
{
    public class CameraUploadMainProcessImportExecutor : ICameraUploadMainProcessImportExecutor
    {
        private readonly ICameraUploadStateHolder _stateHolder;
        private readonly Common.Adapter.ICancellationTokenSourceFactory _cancellationTokenSourceFactory;
        private readonly IFullyLoadedWpdManager _fullyLoadedWpdManager;
        private readonly ICameraUploadPreparer _cameraUploadPreparer;
        private readonly ICameraUploadNewItemsFinder _newItemsFinder;
        private readonly ICameraUploadTransferManager _cameraUploadTransferManager;
        private readonly ICameraUploadSizeChecker _cameraUploadSizeChecker;
        private readonly IImportableDeviceFactory _importableDeviceFactory;
        private readonly ICameraUploadImportCleaner _cleaner;
        private readonly ILogger _logger;
        private readonly ICameraUploadDuplicatesAnalyzer _cameraUploadDuplicatesAnalyzer;

        public CameraUploadMainProcessImportExecutor(
            ICameraUploadStateHolder stateHolder,
            Common.Adapter.ICancellationTokenSourceFactory cancellationTokenSourceFactory,
            IFullyLoadedWpdManager fullyLoadedWpdManager,
            ICameraUploadPreparer cameraUploadPreparer,
            ICameraUploadNewItemsFinder newItemsFinder,
            ICameraUploadTransferManager cameraUploadTransferManager,
            ICameraUploadSizeChecker cameraUploadSizeChecker,
            IImportableDeviceFactory importableDeviceFactory,
            ICameraUploadImportCleaner cleaner,
            ILogger logger,
            ICameraUploadDuplicatesAnalyzer cameraUploadDuplicatesAnalyzer)
        {
            _stateHolder = stateHolder;
            _cancellationTokenSourceFactory = cancellationTokenSourceFactory;
            _fullyLoadedWpdManager = fullyLoadedWpdManager;
            _cameraUploadPreparer = cameraUploadPreparer;
            _newItemsFinder = newItemsFinder;
            _cameraUploadTransferManager = cameraUploadTransferManager;
            _cameraUploadSizeChecker = cameraUploadSizeChecker;
            _importableDeviceFactory = importableDeviceFactory;
            _cleaner = cleaner;
            _logger = logger;
            _cameraUploadDuplicatesAnalyzer = cameraUploadDuplicatesAnalyzer;
        }

        /// <summary>
        /// Translates each transfer result status into the process state shown for it. Statuses
        /// missing from this map fall back to Finished further down.
        /// </summary>
        private readonly System.Collections.Generic.Dictionary<CameraUploadTransferResultStatus, CameraUploadProcessState> _responseStatusToImportStateMap = new System.Collections.Generic.Dictionary<CameraUploadTransferResultStatus, CameraUploadProcessState> ()
        {
            {CameraUploadTransferResultStatus.Finished, CameraUploadProcessState.Finished},
            {CameraUploadTransferResultStatus.DeviceNotConnected, CameraUploadProcessState.DeviceDisconnectedDuringImport},
            {CameraUploadTransferResultStatus.NotEnoughSpace, CameraUploadProcessState.NotEnoughSpaceDuringImport},
            {CameraUploadTransferResultStatus.Cancelled, CameraUploadProcessState.CancelledByUser},
            {CameraUploadTransferResultStatus.FatalError, CameraUploadProcessState.ImportFatalError},
        };

        /// <summary>
        /// Never throws for ordinary failures: every exception is caught and turned into
        /// ImportFatalError.
        /// </summary>
        public async System.Threading.Tasks.Task ExecuteFileImport(FullyLoadedWpd loadedWpd)
        {
            try
            {
                _logger.Info("CameraUpload: ExecuteFileImport started");
                if (loadedWpd == null)
                {
                    _logger.Warn("CameraUpload: ExecuteFileImport provided device was null");
                    _stateHolder.ChangeState(CameraUploadProcessState.ImportFatalError);
                    return;
                }
                
                // This call must come before the other setters. SetImportableItems,
                // SetImportFolderPath and the count setters write into the device state and do
                // nothing while it is null.
                _stateHolder.SetDeviceState(loadedWpd);
                if (_fullyLoadedWpdManager.IsDeviceALockedSmartphone(loadedWpd))
                {
                    _logger.Info($"CameraUpload: ExecuteFileImport \"{loadedWpd.WpdItem}\" was recognized as locked");
                    _stateHolder.ChangeState(CameraUploadProcessState.DeviceLocked);
                    return;
                }

                var importableItems = _fullyLoadedWpdManager.GetImportableFiles(loadedWpd);
                if (importableItems.IsNullOrEmpty())
                {
                    _logger.Info($"CameraUpload: ExecuteFileImport \"{loadedWpd.WpdItem}\" has no importable content");
                    _stateHolder.ChangeState(CameraUploadProcessState.NoImportableContent);
                    return;
                }

                // Duplicates are removed before the count is stored, so the stored importable
                // count excludes them.
                importableItems = _cameraUploadDuplicatesAnalyzer.RemoveAndListDuplicatedFiles(importableItems);
                _stateHolder.SetImportableItems(importableItems);
                
                var importableDevice = _importableDeviceFactory.CreateImportableDevice(loadedWpd);
                var importFolderPath = _cameraUploadPreparer.GetImportFolderPath(importableDevice);
                _stateHolder.SetImportFolderPath(importFolderPath);
                
                _logger.Info("CameraUpload: ExecuteFileImport will perform import into " + importFolderPath);
                
                // If the import folder does not exist yet, the finder creates it and returns every
                // item as new.
                var newImportableItems = _newItemsFinder.GetNewAndChangedItems(importFolderPath, importableItems);
                if (newImportableItems.IsNullOrEmpty())
                {
                    _logger.Info($"CameraUpload: ExecuteFileImport found no new content for \"{loadedWpd.WpdItem}\"");
                    _stateHolder.ChangeState(CameraUploadProcessState.NoNewImportableContent);
                    return;
                }
                _stateHolder.SetNewImportableItems(newImportableItems);

                // The space check covers the total size of only the new items. The stored result
                // lets other readers see the required and available byte counts even when the
                // check fails.
                var sizeCheckerResult = _cameraUploadSizeChecker.HasEnoughSpace(newImportableItems);
                _stateHolder.SetSizeCheckerResult(sizeCheckerResult);
                if (!sizeCheckerResult.HasEnoughSpace)
                {
                    _logger.Info($"CameraUpload: ExecuteFileImport found there is no enough space import from \"{loadedWpd.WpdItem}\"");
                    _stateHolder.ChangeState(CameraUploadProcessState.NotEnoughSpaceLocally);
                    return;
                }

                // The source is stored in the state holder so that CancelCurrentTask can cancel
                // this run from elsewhere. It is created only after every early return.
                Common.Adapter.ICancellationTokenSource cancellationTokenSource = _cancellationTokenSourceFactory.New();
                _stateHolder.SetCancellationTokenSource(cancellationTokenSource);
                
                // This state must be set before the transfer starts, because a system cancellation
                // only turns ImportInProgress into ImportFatalError.
                _stateHolder.ChangeState(CameraUploadProcessState.ImportInProgress);
                var importParameters = new ImportParameters(loadedWpd, importFolderPath);
                _logger.Info($"CameraUpload: ExecuteFileImport will now perform import of {newImportableItems.Count} items from \"{loadedWpd.WpdItem}\"");
                var result = await _cameraUploadTransferManager.ImportFiles(
                    newImportableItems, importParameters, cancellationTokenSource.Token);

                _logger.Info($"CameraUpload: ExecuteFileImport concluded import from \"{loadedWpd.WpdItem}\". {result.SuccessfullyImportedItems} of {result.TotalItemCount} items were imported with result {result.Status}");

                _stateHolder.SetSuccessfullyImportedItemCount(result.SuccessfullyImportedItems);
                // Example: a DeviceNotConnected result becomes DeviceDisconnectedDuringImport,
                // while an unmapped status is logged and treated as Finished.
                if (_responseStatusToImportStateMap.ContainsKey(result.Status))
                {
                    _stateHolder.ChangeState(_responseStatusToImportStateMap[result.Status]);
                }
                else
                {
                    _logger.Warn($"CameraUpload: ExecuteFileImport returned unexpected status from ImportFiles method: {result.Status}");
                    _stateHolder.ChangeState(CameraUploadProcessState.Finished);
                }
            }
            catch (System.Exception e)
            {
                _logger.Error("CameraUpload: ExecuteFileImport failed with unexpected Exception", e);
                _stateHolder.ChangeState(CameraUploadProcessState.ImportFatalError);
            }
            finally
            {
                // Runs on every path, including the early returns inside the try block, so the
                // temp folder is cleaned even when no file was copied.
                _cleaner.CleanTempFiles();
            }
            
            // Reached after the try block finishes or after the catch. The early returns skip
            // this, but all of them happen before a token source is stored, so there is nothing to
            // reset.
            _logger.Info("CameraUpload: ExecuteFileImport finished");
            _stateHolder.ResetCancellationTokenSource();
        }
    }
}
