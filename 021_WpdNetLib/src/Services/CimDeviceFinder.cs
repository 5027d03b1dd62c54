/*
 * Matches a WPD device id to a USB disk drive reported by the injected searcher, and builds a
 * CimDevice from that drive. The drives are walked in the order the searcher yields them. Each
 * drive's PnP id is reshaped and looked for as a substring of the WPD id. The first match returns
 * its lowercased ids, its serial number and the drive letters found by a second searcher call. Any
 * failure is logged as a warning and yields null.
 */
namespace WpdNet.Lib.Services
{
    using System;
    using System.Linq;
    using WpdNet.Lib.Model;

    public class CimDeviceFinder : ICimDeviceFinder
    {
        private readonly Common.Logging.ILogger _logger;
        private readonly IWin32DiskDriveSearcher _win32DiskDriveSearcher;

        public CimDeviceFinder(Common.Logging.ILogger logger, IWin32DiskDriveSearcher win32DiskDriveSearcher)
        {
            _logger = logger;
            _win32DiskDriveSearcher = win32DiskDriveSearcher;
        }

        public CimDevice FindWin32DriveByWpdId(string wpdDeviceId)
        {
            try
            {
                foreach (var disk in _win32DiskDriveSearcher.GetUsbDrives())
                {
                    if (disk.PnpDeviceId == null)
                    {
                        _logger.Warn("Could not fetch PnpDeviceId for " + wpdDeviceId, null);
                        continue;
                    }

                    // Backslashes become '#' and the text is lowercased, so a PnP id
                    // USBSTOR\DISK&VEN_X becomes usbstor#disk&ven_x. Contains below is
                    // case-sensitive, so the WPD id must hold this part in lower case.
                    var cleanPnpDeviceId = ((string)disk.PnpDeviceId).Replace("\\", "#").ToLower();

                    if (!wpdDeviceId.Contains(cleanPnpDeviceId))
                    {
                        continue;
                    }

                    if (disk.SerialNumber == null || disk.DeviceId == null)
                    {
                        _logger.Warn("Could not fetch " + "SerialNumber" + $" ({disk.SerialNumber}) " +
                                     "or/and " + "DeviceId" + $" ({disk.DeviceId}) for {wpdDeviceId}", null);
                        // A matching drive without a serial number or device id ends the whole
                        // search with null; later drives are not checked.
                        return null;
                    }

                    var cimDeviceId = ((string)disk.DeviceId).ToLower();

                    // ToArray enumerates the drive letter search here, inside the try, so its
                    // errors also reach the catch below.
                    return new CimDevice
                    {
                        CimDeviceId = cimDeviceId,
                        SerialNumber = ((string)disk.SerialNumber).ToLower(),
                        PnpDeviceId = cleanPnpDeviceId,
                        DriveLetters = _win32DiskDriveSearcher.FindDiskLetters(cimDeviceId).ToArray()
                    };
                }

                return null;
            }
            catch (Exception e)
            {
                _logger.Warn("Failed to enumerate USB devices", e);
                return null;
            }
        }

    }
}
