/*
 * Locks and unlocks a folder by path and reports each outcome as a FolderLockResult.
 */
using Common.Enumerations;

namespace Core.Services
{
    public interface IFolderLockManager
    {
        FolderLockResult Lock(string folderPath);
        FolderLockResult Unlock(string folderPath);
    }
}
