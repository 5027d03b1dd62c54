/*
 * Queries USB drives and the disk letters for a CIM device id.
 */
using System.Collections.Generic;

namespace WpdNet.Lib.Services
{
    public interface IWin32DiskDriveSearcher
    {
        IEnumerable<UsbDrive> GetUsbDrives();

        IEnumerable<string> FindDiskLetters(string cimDeviceId);
    }
}
