/*
 * Two methods take a path string and three take an ISyncFolder; none returns a value.
 */
using Core.Sync;

namespace App.Core.Services
{
    public interface IDownloadsFolderService
    {
        void EnsureFile(string filePath);
        void EnsureDownloadsFolder(string path);
        void LockDownloadsFolder(ISyncFolder syncFolder);
        void UnlockDownloadsFolder(ISyncFolder syncFolder);
        void RemoveDownloadsFolder(ISyncFolder syncFolder);
    }
}
