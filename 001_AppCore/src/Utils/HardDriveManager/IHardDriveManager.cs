/*
 * Reports free disk space, by drive letter or by file info, and whether a folder is on a fixed
 * drive or a USB drive.
 */
using Common.Adapter;

namespace App.Core.Utils.HardDriveManager;

public interface IHardDriveManager
{
    long GetFreeDiskSpace(string diskLetter);
    long GetFreeDiskSpace(IFileInfo fileInfo);
    bool IsFixedDrive(string targetFolder);
    bool IsUsbHarddrive(string targetFolder);
}
