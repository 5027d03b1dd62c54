/*
 * Has the same lock and unlock operations as IFolderLockManager but is IDisposable, so holders
 * must dispose it.
 */
using System;
using Common.Enumerations;

namespace Core.Services
{
    public interface IFolderLocker: IDisposable
    {
        FolderLockResult Lock(string folderPath);
        FolderLockResult Unlock(string folderPath);
    }
}
