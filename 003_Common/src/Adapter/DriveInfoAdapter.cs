/*
 * Exposes part of DriveInfo behind an interface for faking.
 */
using System.IO;

namespace Common.Adapter;

// This exists to make Unit Testing possible
public class DriveInfoAdapter : IDriveInfo
{
    private readonly DriveInfo _driveInfo;

    public DriveInfoAdapter(DriveInfo driveInfo)
    {
        _driveInfo = driveInfo;
    }

    /// <summary>
    /// On non-Windows hosts the raw format name goes through WindowsHost.Volume.DriveFormat before
    /// being returned; Windows returns it unchanged.
    /// </summary>
    public string DriveFormat => OperatingSystem.IsWindows() ? _driveInfo.DriveFormat : WindowsHost.Volume.DriveFormat(_driveInfo.DriveFormat);

    public long AvailableFreeSpace => _driveInfo.AvailableFreeSpace;

    public string Name => _driveInfo.Name;

    public DriveType DriveType => _driveInfo.DriveType;
}
