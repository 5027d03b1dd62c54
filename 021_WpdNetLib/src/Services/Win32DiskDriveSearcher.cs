/*
 * Queries WMI for USB disk drives and for the drive letters of a disk's volumes. GetUsbDrives
 * yields the PnP id, device id and serial number of each Win32_DiskDrive whose interface type is
 * USB. FindDiskLetters follows two association steps, disk to partition and partition to logical
 * disk, and yields each logical disk's Name. Both are iterators, so no query runs until the caller
 * enumerates them.
 */
namespace WpdNet.Lib.Services
{
    using System;
    using System.Collections.Generic;
    using System.Management;

    /// <summary>
    /// The values stay typed as object, as WMI can hand back null for any of them; CimDeviceFinder
    /// checks for null and casts.
    /// </summary>
    public class UsbDrive
    {
        public object PnpDeviceId { get; set; }
        public object DeviceId { get; set; }
        public object SerialNumber { get; set; }
    }

    public class Win32DiskDriveSearcher : IWin32DiskDriveSearcher
    {
        public IEnumerable<UsbDrive> GetUsbDrives()
        {
            var win32DriveSearcher = new ManagementObjectSearcher(
                "SELECT PNPDeviceID, DeviceID, SerialNumber " +
                "FROM Win32_DiskDrive where InterfaceType='USB'");

            var usbDiskEnumerator = win32DriveSearcher.Get();

            foreach (var disk in usbDiskEnumerator)
            {
                yield return new UsbDrive
                {
                    PnpDeviceId = disk["PNPDeviceID"],
                    DeviceId = disk["DeviceID"],
                    SerialNumber = disk["SerialNumber"],
                };
            }
        }

        public IEnumerable<string> FindDiskLetters(string cimDeviceId)
        {
            // The device id is placed inside a WQL object path, with single quotes escaped by
            // EscapeQuotes.
            var diskDriveToPartition = new ManagementObjectSearcher(
                "ASSOCIATORS OF " +
                "{Win32_DiskDrive.DeviceID='" + EscapeQuotes(cimDeviceId) + "'} " +
                "WHERE AssocClass = Win32_DiskDriveToDiskPartition");

            var partitionEnumerator = diskDriveToPartition.Get();

            foreach (var partition in partitionEnumerator)
            {
                var partitionId = partition["DeviceID"];

                var diskPartitionToLogicalDiskSearcher = new ManagementObjectSearcher(
                    String.Format("ASSOCIATORS OF " +
                    "{{Win32_DiskPartition.DeviceID='{0}'}} " +
                    "WHERE AssocClass = Win32_LogicalDiskToPartition", EscapeQuotes(partitionId?.ToString())));

                var logicalEnumerator = diskPartitionToLogicalDiskSearcher.Get();

                foreach (var logicalDisk in logicalEnumerator)
                {
                    // A logical disk's Name is its drive letter with a colon, such as E:.
                    yield return (string)logicalDisk["Name"];
                }
            };
        }

        private static string EscapeQuotes(string value)
        {
            // A null value stays null.
            return value?.Replace("'", "\\'");
        }
    }
}
