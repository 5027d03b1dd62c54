/*
 * Extends the sync folder watcher so it can stop a single folder, given its path.
 */
using Sync.Services;

namespace MultifolderFeature.Sync.Sync
{
    public interface IMultiSyncFolderWatcher : ISyncFolderWatcher
    {
        public void StopSingle(string syncFolderPath);
    }
}
