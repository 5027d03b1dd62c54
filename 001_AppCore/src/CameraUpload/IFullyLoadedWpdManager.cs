/*
 * Tells if a loaded device is a locked smartphone and lists its importable files.
 */
using App.Core.CameraUpload.Models;

namespace App.Core.CameraUpload
{
    public interface IFullyLoadedWpdManager
    {
        bool IsDeviceALockedSmartphone(FullyLoadedWpd wpd);

        IList<FileEntry> GetImportableFiles(FullyLoadedWpd wpd);
    }
}
