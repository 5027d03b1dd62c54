/*
 * Compares the total byte size of a set of file entries with the free space on the drive that
 * holds the sync folder. The result is returned as a SizeCheckerResult, whose HasEnoughSpace
 * decides whether an import may proceed.
 */
using App.Core.CameraUpload.Models;
using App.Core.Utils.HardDriveManager;
using Core.Sync;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace App.Core.CameraUpload
{
    public class CameraUploadSizeChecker : ICameraUploadSizeChecker
    {
        private readonly IHardDriveManager _hardDriveManager;
        private readonly ISyncFolder _syncFolder;

        public CameraUploadSizeChecker(IHardDriveManager hardDriveManager,ISyncFolder syncFolder)
        {
            _hardDriveManager = hardDriveManager;
            _syncFolder = syncFolder;
        }

        public SizeCheckerResult HasEnoughSpace(ICollection<FileEntry> entries)
        {
            // An empty collection gives a required size of zero and an item count of zero.
            return new SizeCheckerResult
            {
                ItemCount = entries.Count,
                TotalRequiredDiskSpace = entries.Sum(i => i.Size),
                TotalAvailableDiskSpace = _hardDriveManager.GetFreeDiskSpace(DiskLetter())
            };
        }

        /// <summary>
        /// The "drive letter" is the path root of the sync folder, such as "C:\" for a sync folder
        /// on drive C.
        /// </summary>
        private string DiskLetter()
        {
            return System.IO.Path.GetPathRoot(_syncFolder.SyncFolderPath);
        }
    }

    public class SizeCheckerResult
    {
        /// <summary>
        /// The comparison is strict, so an exact fit fails. For example, 500 bytes required with
        /// 500 available gives false.
        /// </summary>
        public bool HasEnoughSpace => TotalAvailableDiskSpace > TotalRequiredDiskSpace;

        public int ItemCount { get; set; }

        public long TotalRequiredDiskSpace { get; set; }
        public long TotalAvailableDiskSpace { get; set; }
    }
}
