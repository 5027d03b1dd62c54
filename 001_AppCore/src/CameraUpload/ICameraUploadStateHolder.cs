/*
 * Holds the shared state of a camera upload run: the current process state, preferred drive
 * letter, cancellation source, application arguments, connected and scanned devices, importable
 * items, import folder, size check result and imported count.
 */
using App.Core.CameraUpload.Models;
using WpdNet.Lib.Model;
using Common.Adapter;

namespace App.Core.CameraUpload
{
    public interface ICameraUploadStateHolder
    {
        CameraUploadProcessState CurrentState { get; }

        void ChangeState(CameraUploadProcessState newState);

        string? PreferredDriveLetter { get; }

        void SetPreferredDriveLetterFromApplicationArguments(string[] applicationArgs);

        /// <summary>
        /// CancelCurrentTask works on the source stored here; ResetCancellationTokenSource is its
        /// counterpart.
        /// </summary>
        void SetCancellationTokenSource(ICancellationTokenSource tokenSource);

        void ResetCancellationTokenSource();

        void CancelCurrentTask(CameraUploadCancelReason reason);

        string[]? ApplicationArgs { get; set; }

        void SetDeviceState(FullyLoadedWpd fullyLoadedWpd);

        CameraUploadDeviceState GetCurrentlyProcessedDeviceState();

        void SetLastConnectedDevices(ICollection<WpdRootEntry> devices);

        /// <summary>
        /// Searches the devices stored by SetLastConnectedDevices; the null result covers an
        /// unknown id.
        /// </summary>
        WpdRootEntry? FindConnectedDevice(string deviceId);

        ICollection<DeviceSelectionItem> GetLastScannedDevices();

        SizeCheckerResult GetCurrentSizeCheckerResult();

        void SetImportableItems(IList<FileEntry> items);

        void SetImportFolderPath(string importPath);

        void SetNewImportableItems(IList<FileEntry> newItems);

        void SetSuccessfullyImportedItemCount(int successfullyImportedItemCount);

        void SetSizeCheckerResult(SizeCheckerResult sizeCheckerResult);
    }
}
