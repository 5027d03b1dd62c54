/*
 * Holds the shared state of the camera upload flow: the current process state, the cancellation
 * token source of the running import, the devices from the last scan, the last size check, and the
 * state of the device being imported. Changing the process state always raises a StateChanged
 * event with the old and new values. Cancelling goes through CancelCurrentTask, which cancels the
 * stored source once and then moves to a state chosen by the reason. The per-device setters write
 * into a CameraUploadDeviceState that only exists after SetDeviceState has been called.
 */
using App.Core.CameraUpload.Models;
using Common.Logging;
using Common.Adapter;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using WpdNet.Lib.Model;

namespace App.Core.CameraUpload
{
    public class CameraUploadStateHolder : ICameraUploadStateHolder
    {
        private readonly ICameraUploadEventManager _eventManager;
        private readonly ILogger _logger;
        private ICancellationTokenSource _currentProcessTokenSource;
        private ICollection<WpdRootEntry> _lastConnectedDevices;
        private SizeCheckerResult _sizeCheckerResult;
        private CameraUploadDeviceState _currentDeviceState;


        public CameraUploadStateHolder(ICameraUploadEventManager eventManager, ILogger logger)
        {
            _eventManager = eventManager;
            _logger = logger;
            
            // Starts as an empty array, so device lookups and listings work before the first scan
            // and simply find nothing.
            _lastConnectedDevices = new WpdRootEntry[0];
        }

        public string PreferredDriveLetter { get; private set; }

        /// <summary>
        /// IndexOf returns -1 when "/autoplay" is absent, which makes the lookup read the first
        /// argument instead. The pattern is not anchored, so it matches anywhere in the argument.
        /// Example: with { "/autoplay", "e:\" } the next argument matches, the backslash is trimmed
        /// and the result is "E:".
        /// </summary>
        public void SetPreferredDriveLetterFromApplicationArguments(string[] applicationArgs)
        {
            var autoplayPosition = applicationArgs.ToList().IndexOf("/autoplay");
            var driveLetterOrNull = applicationArgs.ElementAtOrDefault(autoplayPosition + 1);
            if (driveLetterOrNull != null && Regex.IsMatch(driveLetterOrNull, @"[a-zA-Z]:\\?"))
                PreferredDriveLetter = driveLetterOrNull.Trim('\\').ToUpper();
            else
                PreferredDriveLetter = null;
        }

        public CameraUploadProcessState CurrentState { get; private set; }

        /// <summary>
        /// Listeners receive the event while CurrentState still holds the old value, and the
        /// property is updated only afterwards.
        /// </summary>
        public void ChangeState(CameraUploadProcessState newState)
        {
            _logger.Info($"CameraUpload: Changing state from {CurrentState} to {newState}");
            _eventManager.StateChanged(CurrentState, newState);
            CurrentState = newState;
        }

        public void SetCancellationTokenSource(ICancellationTokenSource tokenSource)
        {
            _currentProcessTokenSource = tokenSource;
        }

        public void ResetCancellationTokenSource()
        {
            _currentProcessTokenSource = null;
        }

        /// <summary>
        /// Does nothing when no import source is stored. After cancelling, the source is cleared,
        /// so a second call returns early and does not change the state twice. A reason other than
        /// User or System cancels the token without changing the state.
        /// </summary>
        public void CancelCurrentTask(CameraUploadCancelReason reason)
        {
            if(_currentProcessTokenSource is null)
            {
                return;
            }
            
            _currentProcessTokenSource.Cancel();
            _currentProcessTokenSource = null;

            if (reason == CameraUploadCancelReason.User)
            {
                HandleCancelledByUser();
            }
            else if (reason ==  CameraUploadCancelReason.System)
            {
                HandleCancelledBySystem();
            }
        }

        private void HandleCancelledByUser()
        {
            ChangeState(CameraUploadProcessState.CancelledByUser);
        }

        /// <summary>
        /// The two checks run in sequence. After a Scanning cancel moves the state to UnknownError,
        /// the second check no longer matches, so at most one transition happens.
        /// </summary>
        private void HandleCancelledBySystem()
        {
            if(CurrentState == CameraUploadProcessState.Scanning)
            {
                _eventManager.RequestCameraUploadFormClose();
                ChangeState(CameraUploadProcessState.UnknownError);
            }

            if(CurrentState == CameraUploadProcessState.ImportInProgress)
            {
                ChangeState(CameraUploadProcessState.ImportFatalError);
            }
        }

        public void SetLastConnectedDevices(ICollection<WpdRootEntry> devices)
        {
            _lastConnectedDevices = devices;
        }

        public string[] ApplicationArgs { get; set; }

        /// <summary>
        /// Returns null when no device from the last scan has that id.
        /// </summary>
        public WpdRootEntry FindConnectedDevice(string deviceId)
        {
            return _lastConnectedDevices.FirstOrDefault(x => x.DeviceId == deviceId);
        }

        public ICollection<DeviceSelectionItem> GetLastScannedDevices()
        {
            // Devices are returned sorted by display name, as a new array on each call.
            return _lastConnectedDevices.Select(x => new DeviceSelectionItem(x)).OrderBy(x => x.DeviceDisplayName).ToArray();
        }

        public SizeCheckerResult GetCurrentSizeCheckerResult()
        {
            return _sizeCheckerResult;
        }

        public void SetSizeCheckerResult(SizeCheckerResult sizeCheckerResult)
        {
            _sizeCheckerResult = sizeCheckerResult;
        }

        public void SetDeviceState(FullyLoadedWpd fullyLoadedWpd)
        {
            _currentDeviceState = new CameraUploadDeviceState(fullyLoadedWpd);
        }

        public CameraUploadDeviceState GetCurrentlyProcessedDeviceState()
        {
            return _currentDeviceState;
        }

        /// <summary>
        /// All of these setters silently do nothing until SetDeviceState has created a device
        /// state.
        /// </summary>
        public void SetImportableItems(IList<FileEntry> items)
        {
            if (_currentDeviceState != null)
            {
                _currentDeviceState.ImportableItemsCount = items.Count;
            }
        }
        
        /// <summary>
        /// This writes the same ImportableItemsCount field as SetImportableItems, so after both
        /// calls the field holds the count of new items.
        /// </summary>
        public void SetNewImportableItems(IList<FileEntry> newItems)
        {
            if (_currentDeviceState != null)
            {
                _currentDeviceState.ImportableItemsCount = newItems.Count;
            }
        }

        public void SetImportFolderPath(string importPath)
        {
            if (_currentDeviceState != null)
            {
                _currentDeviceState.ImportFolderPath = importPath;
            }
        }

        public void SetSuccessfullyImportedItemCount(int successfullyImportedItemCount)
        {
            if (_currentDeviceState != null)
            {
                _currentDeviceState.SuccessfullyImportedItemsCount = successfullyImportedItemCount;
            }
        }
    }
}
