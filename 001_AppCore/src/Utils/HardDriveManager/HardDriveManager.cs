/*
 * Answers disk questions for a path: the free space on its drive, whether it lies on a USB disk,
 * and whether its root is a fixed drive. Free space reports -1 instead of throwing. The USB check
 * walks WMI from disk drives through partitions to logical disks.
 */
using System;
using System.IO;
using System.Linq;
using System.Management;
using Common.Adapter;

namespace App.Core.Utils.HardDriveManager;

public class HardDriveManager : IHardDriveManager
{
    private readonly IDirectoryInfoFactory _directoryInfoFactory;

    public HardDriveManager(IDirectoryInfoFactory directoryInfoFactory)
    {
        _directoryInfoFactory = directoryInfoFactory;
    }

    public long GetFreeDiskSpace(string diskLetter)
    {
        try
        {
            var driveInfo = new DriveInfo(diskLetter);

            var result = driveInfo.AvailableFreeSpace;
            return result;
        }
        catch
        {
            // Any failure, such as an unknown drive name, gives -1, so callers can tell a failure
            // from a real free-space value.
            return -1;
        }
    }

    public long GetFreeDiskSpace(IFileInfo fileInfo)
    {
        // Uses the root of the file's full path, for example "C:\" for "C:\Data\a.txt".
        var availableFreeSpace = GetFreeDiskSpace(Path.GetPathRoot(fileInfo.FullName));
        return availableFreeSpace;
    }

    public bool IsUsbHarddrive(string targetFolder)
    {
        // The WMI query below runs only on Windows; other platforms return from here.
        if (!System.OperatingSystem.IsWindows()) return WindowsHost.Volume.IsOnUsbDisk(targetFolder);
        const string @namespace = @"root\CIMV2";
        const string query = "SELECT * FROM Win32_DiskDrive";

        using var searcher = new ManagementObjectSearcher(@namespace, query);

        foreach (ManagementObject drive in searcher.Get())
        {
            var deviceId = (string)drive["PNPDeviceID"];

            // Drives whose PNP device id starts with "USB", or that report none, are examined; all
            // others are skipped.
            if (deviceId != null && !deviceId.StartsWith("USB"))
            {
                continue;
            }

            foreach (ManagementObject partition in drive.GetRelated("Win32_DiskPartition"))
            {
                // A logical disk matches when the target path starts with its name, for example
                // "E:\Photos" with "E:".
                var anyNameMatches = partition.GetRelated("Win32_LogicalDisk")
                    .Cast<ManagementBaseObject>()
                    .Select(current => current["Name"] as string)
                    .Any(name => (name != null) && targetFolder.StartsWith(name));

                if (anyNameMatches)
                {
                    return true;
                }
            }
        }

        return false;
    }

    public bool IsFixedDrive(string targetFolder)
    {
        var fileDrive = _directoryInfoFactory.NewDirectoryInfo(targetFolder);
        var fileRoot = fileDrive.Root;
        DriveInfo driveInfo;
        try
        {
            driveInfo = new DriveInfo(fileRoot.Name);
        }
        catch (ArgumentException)
        {
            // A share root such as "\\server\share" is not a drive name.
            return false;
        }
        var isFixed = driveInfo.DriveType == DriveType.Fixed;

        return isFixed;
    }
}
