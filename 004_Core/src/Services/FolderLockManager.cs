/*
 * Keeps one folder locker per folder path. A locker is created on the first Lock and is removed
 * and disposed on Unlock. A single monitor guards both the dictionary and the calls into each
 * locker. Paths are keys under the default case-sensitive string comparison, so two spellings of
 * one folder get separate lockers.
 */
using System.Collections.Generic;
using Common.Enumerations;
using Common.IoC;

namespace Core.Services
{
    public class FolderLockManager : IFolderLockManager
    {
        public FolderLockResult Lock(string folderPath)
        {
            IFolderLocker folderLocker;
            lock (_lockObject)
            {
                // A second Lock of the same path reuses the existing locker instead of creating
                // another.
                if (!_folderLockers.TryGetValue(folderPath, out folderLocker))
                {
                    folderLocker = IoCContainer.Resolve<IFolderLocker>();
                    _folderLockers.Add(folderPath, folderLocker);
                }

                // Locking runs inside the dictionary lock, so an Unlock of the same folder cannot
                // remove and dispose the locker in between.
                return folderLocker.Lock(folderPath);
            }
        }

        public FolderLockResult Unlock(string folderPath)
        {
            lock (_lockObject)
            {
                if (_folderLockers.TryGetValue(folderPath, out IFolderLocker folderLocker))
                {
                    _folderLockers.Remove(folderPath);
                    var folderLockResult = folderLocker.Unlock(folderPath);
                    folderLocker.Dispose();
                    return folderLockResult;
                }
            }

            // A path with no locker, including one never locked, reports Unlocked.
            return FolderLockResult.Unlocked;
        }

        readonly object _lockObject = new object();
        readonly Dictionary<string, IFolderLocker> _folderLockers = new Dictionary<string, IFolderLocker>();
    }
}
