// Stands in for what Windows tells of a volume: its file system's name (GetVolumeInformation, as
// DriveInfo.DriveFormat reads it) and whether its disk hangs on USB (WMI's Win32_DiskDrive
// PNPDeviceID). Both are read from the Linux mount that holds the path.
namespace WindowsHost;

public static class Volume
{
    /// <summary>
    /// The Windows name of a Linux file system: the FAT family as FAT32 and exFAT, and the disk
    /// file systems that keep what NTFS keeps (long names, large files, hard links, permissions)
    /// as NTFS; any other keeps its own name.
    /// </summary>
    public static string DriveFormat(string fileSystem) => fileSystem switch
    {
        "vfat" or "msdos" or "fat" => "FAT32",
        "exfat" => "exFAT",
        "ntfs" or "ntfs3" or "fuseblk" or "ext2" or "ext3" or "ext4" or "xfs" or "btrfs" or "zfs" or "f2fs" or "jfs" or "overlay" or "tmpfs" => "NTFS",
        _ => fileSystem,
    };

    /// <summary>True when the block device of the mount that holds the path sits on a USB bus.</summary>
    public static bool IsOnUsbDisk(string path)
    {
        var full = Path.GetFullPath(path);
        // mountinfo: id parent major:minor root mount-point ...; the longest mount point that holds the path wins
        var mount = File.ReadLines("/proc/self/mountinfo")
            .Select(line => line.Split(' '))
            .Where(fields => IsUnder(full, fields[4].Replace("\\040", " ")))
            .MaxBy(fields => fields[4].Length);
        var device = mount == null ? null : new DirectoryInfo("/sys/dev/block/" + mount[2]);
        return device is { Exists: true } && (device.ResolveLinkTarget(true)?.FullName ?? device.FullName).Contains("/usb");
    }

    private static bool IsUnder(string path, string mountPoint) =>
        mountPoint == "/" || path == mountPoint || path.StartsWith(mountPoint.TrimEnd('/') + "/");
}
