/*
 * Keeps one folder watcher per sync folder path in a dictionary, so the main sync folder and each
 * multifolder can be watched and stopped separately. Each watcher is created by the factory on
 * Start. StopSingle stops and forgets the watcher for one path, and Stop does this for all of
 * them.
 */
using System.Collections.Generic;
using Common.Adapter;
using Sync.Services;

namespace MultifolderFeature.Sync.Sync
{
    public class MultiSyncFolderWatcher : IMultiSyncFolderWatcher, ISyncFolderWatcher
    {
        private readonly ISyncFolderWatcherFactory _syncFolderWatcherFactory;
        private readonly IDirectory _directory;
        private readonly Dictionary<string, ISyncFolderWatcher> _syncFolderWatchers;

        public MultiSyncFolderWatcher(ISyncFolderWatcherFactory syncFolderWatcherFactory, IDirectory directory)
        {
            _syncFolderWatcherFactory = syncFolderWatcherFactory;
            _directory = directory;
            _syncFolderWatchers = new Dictionary<string, ISyncFolderWatcher>();
        }

        public void Start(string syncFolderPath, string[] excludedFolders)
        {
            // A path that doesn't exist is skipped quietly, and no watcher is recorded for it.
            if (!_directory.Exists(syncFolderPath))
            {
                return;
            }

            var syncFolderWatcher = _syncFolderWatcherFactory.CreateSyncFolderWatcher();
            syncFolderWatcher.Start(syncFolderPath, excludedFolders);
            // Starting the same path again overwrites its dictionary entry with the new watcher.
            _syncFolderWatchers[syncFolderPath] = syncFolderWatcher;
        }

        public void Stop()
        {
            foreach (var syncFolderWatcher in _syncFolderWatchers.Values)
            {
                syncFolderWatcher.Stop();
            }
            // The map is cleared only after every watcher has been stopped.
            _syncFolderWatchers.Clear();
        }

        public void StopSingle(string syncFolderPath)
        {
            // Stopping a path that has no watcher does nothing.
            if (!_syncFolderWatchers.ContainsKey(syncFolderPath))
            {
                return;
            }

            _syncFolderWatchers[syncFolderPath].Stop();
            _syncFolderWatchers.Remove(syncFolderPath);
        }
    }
}
