/*
 * Lists the root names of local drives, leaving out CD, network, RAM, removable, unknown and
 * rootless drives, so of the DriveType values only fixed drives are returned. Drives are read
 * lazily when the sequence is enumerated.
 */
using Common.Adapter;
using System.Collections.Generic;
using System.IO;

namespace App.Core.BackupAndRestore
{
    public class RootPathCollector : IRootPathCollector
    {
        private readonly IDriveInfoFactory _driveInfoFactory; 

        public RootPathCollector(IDriveInfoFactory driveInfoFactory)
        {
            _driveInfoFactory = driveInfoFactory;
        }

        public IEnumerable<string> GetDriveRootPaths()
        {
            // Each enumeration calls GetDrives again, so repeated iteration reflects the drives
            // present at that time.
            foreach (var drive in _driveInfoFactory.GetDrives())
            {
               if(IsUnsupported(drive.DriveType)) 
                  continue;

                yield return drive.Name;
            }
        }

        private static bool IsUnsupported(DriveType driveType)
        {
            return driveType == DriveType.CDRom
                   || driveType == DriveType.Network
                   || driveType == DriveType.NoRootDirectory
                   || driveType == DriveType.Ram
                   || driveType == DriveType.Unknown
                   || driveType == DriveType.Removable;
        }
    }
}
