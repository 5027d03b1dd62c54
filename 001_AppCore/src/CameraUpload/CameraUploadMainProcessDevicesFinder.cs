/*
 * Scans for connected portable devices and publishes the candidates to the shared state holder.
 * The listing runs on a background task; blacklisted devices are then removed, followed by devices
 * that have CIM information but no drive letters. If a device carries the preferred drive letter
 * held by the state holder, only that device is published; otherwise all remaining devices are. In
 * both cases the state then changes to DevicesFound. When nothing remains, or any step throws,
 * only the device state reset at the start has taken effect.
 */
using App.Core.CameraUpload.Settings;
using Common.Extensions;
using Common.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using WpdNet.Lib.Model;

namespace App.Core.CameraUpload
{
    public class CameraUploadMainProcessDevicesFinder : ICameraUploadMainProcessDevicesFinder
    {
        private readonly IWpdEntryFetcher _wpdEntryFetcher;
        private readonly ICameraUploadBlacklistedDevicesProvider _cameraUploadBlacklistedDevicesProvider;
        private readonly ILogger _logger;
        private readonly ICameraUploadStateHolder _stateHolder;

        public CameraUploadMainProcessDevicesFinder(IWpdEntryFetcher wpdEntryFetcher,
            ICameraUploadBlacklistedDevicesProvider cameraUploadBlacklistedDevicesProvider, ILogger logger,
            ICameraUploadStateHolder stateHolder)
        {
            _wpdEntryFetcher = wpdEntryFetcher;
            _cameraUploadBlacklistedDevicesProvider = cameraUploadBlacklistedDevicesProvider;
            _logger = logger;
            _stateHolder = stateHolder;
        }

        public async Task StartDevicesScan()
        {
            _logger.Info("CameraUpload: StartDevicesScan started");
            // The reset happens before the scan, so a previous device state does not survive a
            // scan that finds nothing or fails.
            _stateHolder.SetDeviceState(null);

            try
            {
                var allDevices = await GetAllConnectedDevices();
                _logger.Info($"CameraUpload: StartDevicesScan found {allDevices.Count} after device scan");

                var filteredDevices = FilterBlacklistedDevices(allDevices);
                _logger.Info($"CameraUpload: StartDevicesScan found {filteredDevices.Count} devices remaining after blacklist filter");

                var filteredDevicesWithPartitionInformation = FilterUsbDevicesWithoutPartitions(filteredDevices);

                // Returning here skips both SetLastConnectedDevices and the DevicesFound state
                // change.
                if (filteredDevicesWithPartitionInformation.IsNullOrEmpty())
                {
                    _logger.Info("CameraUpload: StartDevicesScan found no connected devices after filtering for devices without partitions");
                    return;
                }

                // Example: with preferred letter X and devices carrying [Y] and [X, Z], only the
                // second device is published.
                var matchingDevice = PreferredDriveletter(filteredDevicesWithPartitionInformation);
                if (matchingDevice != null)
                {
                    _logger.Info("CameraUpload: StartDevicesScan found a device that matched the drive letter from Autoplay params " + _stateHolder.PreferredDriveLetter);
                    // Wrapping the single match in an array publishes it through the same setter
                    // used for the full list.
                    _stateHolder.SetLastConnectedDevices(new[] { matchingDevice });
                }
                else
                {
                    _logger.Info($"CameraUpload: StartDevicesScan will forward a total of {filteredDevicesWithPartitionInformation.Count} devices to ConfirmationView");
                    _stateHolder.SetLastConnectedDevices(filteredDevicesWithPartitionInformation);
                }

                _stateHolder.ChangeState(CameraUploadProcessState.DevicesFound);
            }
            catch (Exception e)
            {
                // Exceptions are logged as warnings and not rethrown, so callers awaiting this
                // task never see a failure.
                _logger.Warn("CameraUpload: StartDevicesScan failed unexpectedly", e);
            }
        }

        private async Task<ICollection<WpdRootEntry>> GetAllConnectedDevices()
        {
            // StartNew runs the synchronous listing call on a thread-pool thread, so awaiting it
            // does not block the caller.
            return await Task.Factory.StartNew(() => _wpdEntryFetcher.GetConnectedDevicesListing());
        }

        private ICollection<WpdRootEntry> FilterBlacklistedDevices(ICollection<WpdRootEntry> devices)
        {
            // Materialising to an array gives a fixed snapshot, so the count logged above and the
            // next filter see the same devices.
            return _cameraUploadBlacklistedDevicesProvider.FilterBlacklistedDevices(devices).ToArray();
        }

        /// <summary>
        /// Devices without CIM information are always kept; a device with CIM information is kept
        /// only if it has at least one drive letter.
        /// </summary>
        private ICollection<WpdRootEntry> FilterUsbDevicesWithoutPartitions(ICollection<WpdRootEntry> devices) => devices.Where(d => d.CimDevice == null || !d.CimDevice.DriveLetters.IsNullOrEmpty()).ToList();

        private WpdRootEntry PreferredDriveletter(ICollection<WpdRootEntry> devices)
        {
            // With no preferred letter there is no single-device shortcut, and the caller
            // publishes the whole list.
            if (string.IsNullOrWhiteSpace( _stateHolder.PreferredDriveLetter))
            {
                return null;
            }
            foreach (var d in devices) // only return matches with driveLetter
            {
                // The first device in collection order that carries the letter wins; devices
                // without CIM information can never match.
                if (d.CimDevice != null && !d.CimDevice.DriveLetters.IsNullOrEmpty() && d.CimDevice.DriveLetters.Contains(_stateHolder.PreferredDriveLetter))
                {
                    return d;
                }
            }

            return null;
        }
    }
}
