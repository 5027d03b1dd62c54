/*
 * Drives the camera-upload flow on the app side and relays its outcomes to the UI process.
 * TryBeginCameraUploadProcess checks the request and then starts a device scan. It falls back to
 * stored arguments and stops when a scan or import is running, when AutoPlay wasn't requested,
 * when no user is logged in, or when the upload folder is missing locally. State changes arrive
 * through the event manager subscribed in the constructor. A found device triggers the UI, mapped
 * error states show an error window followed by a cancel message, and finished or cancelled states
 * send the final device state. Progress events are forwarded unchanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common.Extensions;
using Common.Logging;
using Hub.Common.MessageData.MessageBox;
using App.Core.CameraUpload.Settings;
using App.Core.HubCommunication;

namespace App.Core.CameraUpload
{
    public class CameraUploadUIManager : ICameraUploadUIManager
    {
        private readonly ICameraUploadStateHolder _stateHolder;
        private readonly ICameraUploadPreflightChecker _preflightChecker;
        private readonly ILogger _logger;
        private readonly ICameraUploadMainProcessDevicesFinder _cameraUploadMainProcessDevicesFinder;
        private readonly IAppToUiCommunicator _communicator;
        private readonly ICameraUploadSettings _settings;

        /// <summary>
        /// Maps each error state to the dialog shown for it. Its key set also defines what HasError
        /// treats as an error. The value for ImportFatalError is bypassed by SendErrorMessage,
        /// which picks scan or import error itself.
        /// </summary>
        private readonly Dictionary<CameraUploadProcessState, DialogReason> _errorStates =
            new Dictionary<CameraUploadProcessState, DialogReason>
            {
                { CameraUploadProcessState.NoImportableContent, DialogReason.CameraUploadNoImportableContent },
                { CameraUploadProcessState.NoNewImportableContent, DialogReason.CameraUploadNoNewImportableContent },
                { CameraUploadProcessState.DeviceLocked, DialogReason.CameraUploadDeviceLocked },
                { CameraUploadProcessState.CameraUploadFolderNotSynced, DialogReason.CameraUploadFolderNotSynced },
                { CameraUploadProcessState.NotEnoughSpaceLocally, DialogReason.CameraUploadNotEnoughSpaceLocally},
                { CameraUploadProcessState.DeviceDisconnectedDuringImport, DialogReason.CameraUploadDeviceHasBeenRemoved },
                { CameraUploadProcessState.NotEnoughSpaceDuringImport, DialogReason.CameraUploadNotEnoughSpaceDuringImport },
                { CameraUploadProcessState.ImportFatalError, DialogReason.CameraUploadGeneralImportError },
                { CameraUploadProcessState.UnknownError, DialogReason.CameraUploadGeneralScanError }
            };

        public CameraUploadUIManager(
            ICameraUploadEventManager eventManager, 
            ICameraUploadStateHolder stateHolder, 
            ICameraUploadPreflightChecker preflightChecker, 
            ILogger logger, 
            ICameraUploadMainProcessDevicesFinder cameraUploadMainProcessDevicesFinder,
            IAppToUiCommunicator communicator,
            ICameraUploadSettings settings)
        {
            _stateHolder = stateHolder;
            _preflightChecker = preflightChecker;
            _logger = logger;
            _cameraUploadMainProcessDevicesFinder = cameraUploadMainProcessDevicesFinder;
            _communicator = communicator;
            _settings = settings;

            eventManager.OnCameraUploadStateChanged += EventManagerOnCameraUploadStateChanged;
            eventManager.OnCameraUploadImportProgressChanged += EventManagerOnCameraUploadProgressChanged;
        }

        /// <summary>
        /// async void: the caller regains control at the first await and can't observe failures, so
        /// every exception, including those from the awaited scan, is caught and logged here.
        /// </summary>
        public async void TryBeginCameraUploadProcess(string[] applicationArgs)
        {
            try
            {
                // Null or empty arguments fall back to those previously stored in the state
                // holder.
                if (applicationArgs.IsNullOrEmpty())
                {
                    applicationArgs = _stateHolder.ApplicationArgs;
                }

                // Any cancel reason ends the attempt quietly. The finally block still clears the
                // stored arguments.
                if (ShouldCancelCameraUpload(applicationArgs))
                    return;

                if (!_preflightChecker.CameraUploadFolderExistsLocally())
                {
                    // A missing upload folder is reported by changing state rather than by
                    // starting a scan.
                    _stateHolder.ChangeState(CameraUploadProcessState.CameraUploadFolderNotSynced);
                    return;
                }

                _stateHolder.SetPreferredDriveLetterFromApplicationArguments(applicationArgs);

                await _cameraUploadMainProcessDevicesFinder.StartDevicesScan();
            }
            catch (Exception e)
            {
                _logger.Error("TryBeginCameraUploadProcess failed unexpectedly", e);
            }
            finally
            {
                // Runs on every path, including early returns and failures, so stored arguments
                // serve at most one attempt.
                _stateHolder.ApplicationArgs = Array.Empty<string>();
            }
        }

        private bool ShouldCancelCameraUpload(string[] applicationArgs)
        {
            // Short-circuits left to right. While a scan or import is running, the AutoPlay and
            // login checks are not evaluated.
            return IsUploadInProgress() || !_preflightChecker.IsAutoplayRequested(applicationArgs) || !_preflightChecker.UserIsLoggedIn();
        }
        private void EventManagerOnCameraUploadStateChanged(CameraUploadProcessState oldState, CameraUploadProcessState newState)
        {
            // The branches are exclusive and checked in this order. DevicesFound and the finished
            // states are not keys of _errorStates, so each state takes one branch.
            if (HasFoundNewDevice(newState))
            {
                _stateHolder.GetCurrentlyProcessedDeviceState();
                _communicator.SendCameraUploadTrigger();
            }
            else if (HasError(newState))
            {
                SendErrorMessage(newState);
            }
            else if (HasFinished(newState))
            {
                var state = _stateHolder.GetCurrentlyProcessedDeviceState();

                _communicator.SendCameraUploadFinished(state);
            }
            else
            {
                // States in none of the three groups, such as Scanning or ImportInProgress, land
                // here and are logged as errors.
                var msg = $"{nameof(EventManagerOnCameraUploadStateChanged)} failed to react to {newState} coming from {oldState}";
                _logger.Error(msg, null);
            }
        }

        private void EventManagerOnCameraUploadProgressChanged(CameraUploadTransferResult progress)
        {
            SendProgressReport(progress);
        }

        private bool IsUploadInProgress()
        {
            var currentState = _stateHolder.CurrentState;

            return currentState == CameraUploadProcessState.ImportInProgress ||
                   currentState == CameraUploadProcessState.Scanning;
        }

        private static bool HasFinished(CameraUploadProcessState newState)
        {
            return newState == CameraUploadProcessState.Finished ||
                   newState == CameraUploadProcessState.CancelledByUser;
        }

        private static bool HasFoundNewDevice(CameraUploadProcessState newState)
        {
            return newState == CameraUploadProcessState.DevicesFound;
        }

        private bool HasError(CameraUploadProcessState newState)
        {
            return _errorStates.ContainsKey(newState);
        }

        private void SendProgressReport(CameraUploadTransferResult progress)
        {   
            _communicator.SendCameraUploadProgressReport(progress);
        }

        private void SendErrorMessage(CameraUploadProcessState newState)
        {
            DialogReason error;

            if (newState == CameraUploadProcessState.ImportFatalError)
            {
                // ImportFatalError shows the scan error when the state holder's current state is
                // Scanning, and the import error for any other current state.
                error = _stateHolder.CurrentState == CameraUploadProcessState.Scanning
                    ? DialogReason.CameraUploadGeneralScanError
                    : DialogReason.CameraUploadGeneralImportError;
            }
            else if (!_errorStates.TryGetValue(newState, out error))
            {
                // Unmapped states send nothing, neither an error window nor a cancel message.
                return;
            }

            var mode = _settings.GetImportMode();
            var state = _stateHolder.GetCurrentlyProcessedDeviceState();
            // The arguments are positional: import mode, successfully imported count, importable
            // count, then the device model. The model is empty when the device, its item or its
            // model is null.
            var args = new List<string>
            {
                mode.ToString(),
                state.SuccessfullyImportedItemsCount.ToString(),
                state.ImportableItemsCount.ToString(),
                state.Device?.WpdItem?.Model?.Value ?? string.Empty
            };

            _communicator.SendShowErrorWindow(error, args.ToArray());
            // Every error window shown here is followed by a cancel message sent with true.
            _communicator.SendCameraUploadCancelled(true);
        }
    }
}
