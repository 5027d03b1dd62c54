/*
 * Coordinates device work for callers: listing ids, reading a device's properties, loading its
 * items and copying one item out. All operations except listing connect first. The information
 * load and the item load disconnect again, the item load in a finally block. Cancellation and
 * WpdNotConnectedException pass through unchanged, and a full disk becomes
 * WpdNotEnoughSpaceException. One HResult during item loads marks a locked Samsung device; other
 * failures become WpdUnknownException. Copying retries the connection up to three times.
 */
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using PortableDeviceApiLib;
using WpdNet.Lib.Exception;
using WpdNet.Lib.Extensions;
using WpdNet.Lib.Misc;
using WpdNet.Lib.Model;
using WpdNet.Lib.Model.Properties;
using OperationCanceledException = System.OperationCanceledException;

namespace WpdNet.Lib.Services
{
    public class WpdManager : IWpdManager
    {
        /// <summary>
        /// When an item load fails with this HResult, IsLockedSamsungDevice is set instead of an
        /// error being raised.
        /// </summary>
        private const int LockedSamsungDeviceHResult = -2147020590;

        private readonly IWpdContentLoader _wpdContentLoader;
        private readonly ICimDeviceFinder _cimDeviceFinder;
        private readonly IDeviceTransferer _deviceTransferer;
        private readonly IPropertyBuilder _propertyBuilder;
        private readonly IDeviceConnector _deviceConnector;
        private readonly IDeviceContentFetcher _contentFetcher;
        private readonly ITask _task;

        public WpdManager(IPropertyBuilder propertyBuilder,
            IDeviceConnector deviceConnector,
            IDeviceContentFetcher contentFetcher,
            IWpdContentLoader wpdContentLoader,
            ICimDeviceFinder cimDeviceFinder,
            IDeviceTransferer deviceTransferer,
            ITask task)
        {
            _wpdContentLoader = wpdContentLoader;
            _cimDeviceFinder = cimDeviceFinder;
            _deviceTransferer = deviceTransferer;
            _propertyBuilder = propertyBuilder;
            _deviceConnector = deviceConnector;
            _contentFetcher = contentFetcher;
            _task = task;
        }

        /// <summary>
        /// When the count is zero, returns an empty list without asking for ids. Otherwise it
        /// copies the ids returned for that count.
        /// </summary>
        public IList<string> GetConnectedDevices()
        {
            var result = new List<string>();
            var deviceCount = _deviceConnector.GetConnectedDevicesCount();

            if (deviceCount == 0)
            {
                return result;
            }

            var devicesIds = _deviceConnector.GetConnectedDevicesIds(deviceCount);

            result.AddRange(devicesIds);

            return result;
        }

        /// <summary>
        /// Builds a new root entry and fills every device property from one values set, fetched
        /// while connected, then disconnects. The CIM lookup uses only DeviceId.
        /// </summary>
        public WpdRootEntry LoadDeviceInformation(string deviceId)
        {
            var device = new WpdRootEntry(deviceId);
            _deviceConnector.ConnectDevice(device);

            var propertyValues = _contentFetcher.GetPortableDeviceValues(device);

            device.ContentType = _propertyBuilder.GetContentType(propertyValues);
            device.DeviceType = _propertyBuilder.GetType(propertyValues);
            device.FirmwareVersion = _propertyBuilder.GetFirmwareVersion(propertyValues);
            device.FriendlyName = _propertyBuilder.GetFriendlyNameProperty(propertyValues);
            device.Manufacturer = _propertyBuilder.GetManufacturerProperty(propertyValues);
            device.Model = _propertyBuilder.GetModelProperty(propertyValues);
            device.SerialNumber = _propertyBuilder.GetSerialNumberProperty(propertyValues);
            device.CimDevice = _cimDeviceFinder.FindWin32DriveByWpdId(device.DeviceId);

            _deviceConnector.DisconnectDevice(device);

            return device;
        }

        public async Task LoadDeviceItemsAsync(WpdRootEntry device, CancellationToken token)
        {
            // Skips all work once IsContentFetched is true; this method does not set it.
            if (device.IsContentFetched)
            {
                return;
            }

            try
            {
                // Connecting sits inside the try, so its failures go through the same catches and
                // still reach the finally.
                _deviceConnector.ConnectDevice(device);

                await _wpdContentLoader.LoadItemsForDeviceAsync(device, token);
            }
            catch (OperationCanceledException)
            {
                // Cancellation and not-connected errors keep their own types, so callers can tell
                // them from unknown failures.
                throw;
            }
            catch (WpdNotConnectedException)
            {
                throw;
            }
            catch (System.Exception ex)

            {
                // The locked-device HResult ends the load normally with the flag set; any other
                // error is wrapped.
                if (ex.HResult == LockedSamsungDeviceHResult)
                {
                    device.IsLockedSamsungDevice = true;
                    return;
                }

                throw new WpdUnknownException(ex);
            }
            finally
            {
                // Runs on every exit, including the locked-device return and rethrows, but
                // disconnects only when IsConnected is true.
                DisconnectIfConnected(device);
            }
        }

        private void DisconnectIfConnected(WpdRootEntry device)
        {
            if (device.IsConnected)
            {
                _deviceConnector.DisconnectDevice(device);
            }
        }

        /// <summary>
        /// Connects with retries, copies one item, and returns the Success flag of the transferer's
        /// result.
        /// </summary>
        public async Task<bool> CopyFromDeviceToPathAsync(WpdRootEntry device,
            string itemId,
            string targetFullPath,
            CancellationToken token)
        {
            try
            {
                await TryConnectWithReconnection(device);

                // The retry loop returns without throwing after its last failed attempt, so the
                // connection is confirmed here.
                if (!device.IsConnected)
                {
                    throw new WpdNotConnectedException();
                }

                var result = await _deviceTransferer.CopyFromDeviceToPathAsync(device, itemId, targetFullPath, token);

                return result.Success;
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (WpdNotConnectedException)
            {
                throw;
            }
            catch (IOException ex)
            {
                // Disk-full HResults become WpdNotEnoughSpaceException; other IO errors are
                // wrapped as unknown.
                if (ex.IsInsufficientDiskSpace())
                {
                    throw new WpdNotEnoughSpaceException(ex);
                }

                throw new WpdUnknownException(ex);
            }
            catch (System.Exception ex)
            {
                throw new WpdUnknownException(ex);
            }
        }

        /// <summary>
        /// Calls ConnectDevice up to three times, swallowing WpdNotConnectedException and waiting
        /// 333 ms after each failure, so the worst case is about one second. Other exceptions
        /// escape at once, and success breaks out before any wait.
        /// </summary>
        private async Task TryConnectWithReconnection(WpdRootEntry device)
        {
            var attempts = 3;
            var i = 0;

            while (i < attempts)
            {
                try
                {
                    _deviceConnector.ConnectDevice(device);

                    break;
                }
                catch (WpdNotConnectedException)
                {
                    // ignored
                }

                // This wait also follows the third failure, before the loop ends.
                await _task.Delay(333);

                i++;
            }
        }
    }
}
