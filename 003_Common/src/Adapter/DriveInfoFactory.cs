/*
 * Builds drive wrappers for a single path or for every drive the system reports.
 */
using System.IO;
using System.Linq;

namespace Common.Adapter;

// This exists to make Unit Testing possible
public class DriveInfoFactory : IDriveInfoFactory
{
    public IDriveInfo NewDriveInfo(string path)
    {
        return new DriveInfoAdapter(new DriveInfo(path));
    }

    public IDriveInfo[] GetDrives()
    {
        // The cast lets Select produce IDriveInfo elements for the array.
        return DriveInfo.GetDrives().Select(driveInfo => (IDriveInfo)new DriveInfoAdapter(driveInfo)).ToArray();
    }
}
