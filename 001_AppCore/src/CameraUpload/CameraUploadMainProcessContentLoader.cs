/*
 * Runs the content-scan step for one connected device. It looks the device up in the shared state
 * holder, sets the state to Scanning and loads the device's full content with a cancellation token
 * stored in that state holder. Loaded content is then handed to the import executor on a separate
 * task. If the lookup finds nothing, the state becomes UnknownError; if loading is cancelled or
 * fails, nothing is imported. The cancellation source is cleared from the state holder once
 * loading ends, whether it succeeded, was cancelled or threw.
 */
using App.Core.CameraUpload.Models;
using Common.Adapter;
using Common.Logging;
using System;
using System.Threading.Tasks;
using WpdNet.Lib.Model;

namespace App.Core.CameraUpload
{
    public class CameraUploadMainProcessContentLoader : ICameraUploadMainProcessContentLoader
    {
        private readonly IWpdEntryFetcher _wpdEntryFetcher;
        private readonly ICameraUploadStateHolder _stateHolder;
        private readonly ICancellationTokenSourceFactory _cancellationTokenSourceFactory;
        private readonly ILogger _logger;
        private readonly ICameraUploadMainProcessImportExecutor _importExecutor;
        private readonly ITask _task;

        public CameraUploadMainProcessContentLoader(
            IWpdEntryFetcher wpdEntryFetcher,
            ICameraUploadStateHolder stateHolder,
            ICancellationTokenSourceFactory cancellationTokenSourceFactory,
            ILogger logger,
            ICameraUploadMainProcessImportExecutor importExecutor,
            ITask task)
        {
            _wpdEntryFetcher = wpdEntryFetcher;
            _stateHolder = stateHolder;
            _cancellationTokenSourceFactory = cancellationTokenSourceFactory;
            _logger = logger;
            _importExecutor = importExecutor;
            _task = task;
        }

        public async Task StartDeviceContentScan(string deviceId)
        {
            WpdRootEntry foundDevice = null;
            try
            {
                // An exception here is only logged; foundDevice stays null and the branch below
                // sets UnknownError.
                foundDevice = _stateHolder.FindConnectedDevice(deviceId);
            }
            catch (Exception e)
            {
                _logger.Warn("Camera upload: StartDeviceContentScan failed: ", e);
            }

            if (foundDevice == null)
            {
                _logger.Warn($"CameraUpload: StartDeviceContentScan started for {deviceId} but device was not detected during scan");
                _stateHolder.ChangeState(CameraUploadProcessState.UnknownError);
                return;
            }

            FullyLoadedWpd loadedDeviceWithContent = null;
            try
            {
                var cts = _cancellationTokenSourceFactory.New();
                // Storing the source in the state holder makes it reachable by other users of the
                // state holder while the load runs.
                _stateHolder.SetCancellationTokenSource(cts);
                _logger.Info("CameraUpload: StartDeviceContentScan started for " + deviceId);
                _stateHolder.ChangeState(CameraUploadProcessState.Scanning);
                loadedDeviceWithContent = await _wpdEntryFetcher.LoadContentAsync(foundDevice, cts.Token);
            }
            catch (OperationCanceledException)
            {
                // Cancellation is only logged; no state change is made here, and content stays
                // null, so no import follows.
                _logger.Info("CameraUpload: StartDeviceContentScan cancelled for " + deviceId);
            }
            catch (Exception e)
            {
                _logger.Error("CameraUpload: StartDeviceContentScan failed for " + deviceId, e);
                // Any other failure cancels the current task with the System reason; content stays
                // null, so no import follows.
                _stateHolder.CancelCurrentTask(CameraUploadCancelReason.System);
            }
            finally
            {
                // Clearing the source in finally means a finished, cancelled or failed scan leaves
                // no stale token in the state holder.
                _stateHolder.ResetCancellationTokenSource();
            }

            // Reached on success, cancellation and failure alike; in the last two cases it only
            // logs a warning.
            ProceedWithLoadedContent(deviceId, loadedDeviceWithContent);
        }

        private void ProceedWithLoadedContent(string deviceId, FullyLoadedWpd loadedDeviceWithContent)
        {
            if (loadedDeviceWithContent != null)
            {
                _logger.Info("CameraUpload: StartDeviceContentScan finished for " + deviceId);
                // The returned task is not awaited, so StartDeviceContentScan completes without
                // waiting for the import or observing its exceptions.
                _task.Run(() => _importExecutor.ExecuteFileImport(loadedDeviceWithContent));
            }
            else
            {
                _logger.Warn("CameraUpload: StartDeviceContentScan finished but content was null for " + deviceId);
            }
        }
    }
}
