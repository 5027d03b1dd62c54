/*
 * Produces IDriveInfo wrappers for a single path or for all drives.
 */
namespace Common.Adapter
{
    public interface IDriveInfoFactory
    {
        IDriveInfo NewDriveInfo(string path);
        IDriveInfo[] GetDrives();
    }
}
