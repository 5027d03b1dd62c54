/*
 * Starts and stops the file-system watchers: one for the main sync folder and one for each
 * multifolder. The watcher for the main sync folder ignores the provider's ignored folders plus
 * its download folder. Each multifolder watcher ignores only its own download folder. Start
 * failures notify the app and are rethrown, while stop failures are only logged.
 */
using System;
using System.Collections.Generic;
using Common.Logging;
using Core.Sync;
using Sync.MultifolderInterfaces;

namespace Sync.Services
{
    public class StorageService : IStorageService
    {
        private readonly IIgnoredFoldersProvider _ignoredFoldersProvider;
        private readonly ILogger _logger;
        private readonly IMultifolderFeatureSyncContext _multifolderFeatureSyncContext;
        private readonly ISyncFolder _syncFolder;
        private readonly ISyncFolderWatcher _syncFolderWatcher;
        private readonly IPC.ISyncToAppCommunicator _syncToAppCommunicator;

        public StorageService(ILogger logger, ISyncFolder syncFolder, ISyncFolderWatcher syncFolderWatcher,
            IIgnoredFoldersProvider ignoredFoldersProvider, IPC.ISyncToAppCommunicator syncToAppCommunicator,
            IMultifolderFeatureSyncContext multifolderFeatureSyncContext)
        {
            _logger = logger;
            _syncFolder = syncFolder;
            _syncFolderWatcher = syncFolderWatcher;
            _ignoredFoldersProvider = ignoredFoldersProvider;
            _syncToAppCommunicator = syncToAppCommunicator;
            _multifolderFeatureSyncContext = multifolderFeatureSyncContext;
        }

        public void StartStorageService()
        {
            try
            {
                StartFileWatcher();
            }
            catch (Exception e)
            {
                _logger.Error($@"Failed to mount Volume for Session: {e}");
                _syncToAppCommunicator.OnRaiseShowFailedToAddMountingPoint();
                // The app is told that mounting failed before the exception is rethrown, so the
                // caller still sees the failure.
                throw;
            }
        }

        public void StopStorageService()
        {
            try
            {
                StopFileWatcher();
            }
            catch (Exception e)
            {
                // Stop errors are logged and swallowed, so shutdown carries on.
                _logger.Error("Failed to unmount Volume for Session: {0}", e.Message);
            }
        }

        public void StartFileWatcher()
        {
            StartMainSyncFolderWatcher();
            StartMultifolderWatchers();
        }

        public void StopFileWatcher()
        {
            _syncFolderWatcher.Stop();
        }

        private void StartMainSyncFolderWatcher()
        {
            // This only skips the main watcher. StartFileWatcher still goes on to start the
            // multifolder watchers.
            if (!_syncFolder.IsInitialized())
            {
                _logger.Warn("Cannot start FswStorageService, CurrentUser is null");
                return;
            }

            if (!string.IsNullOrWhiteSpace(_syncFolder.DownloadsFolderPath) &&
                !string.IsNullOrWhiteSpace(_syncFolder.SyncFolderPath))
            {
                // Both paths must be non-blank; a missing one is logged and no main watcher is
                // started.
                var ignoredFolders = PrepareIgnoredFolders(_syncFolder.DownloadsFolderPath);

                _syncFolderWatcher.Start(_syncFolder.SyncFolderPath, ignoredFolders.ToArray());
            }
            else
            {
                _logger.Warn(
                    "Cannot start FileWatcher. One of needed folders is not defined. SyncFolder: {0}, DownloadsFolder: {1}",
                    _syncFolder.SyncFolderPath, _syncFolder.DownloadsFolderPath);
            }
        }

        private void StartMultifolderWatchers()
        {
            foreach (var multifolder in _multifolderFeatureSyncContext.GetSyncFolders())
            {
                // Multifolder watchers are started without the provider's ignored folders and
                // without checking for blank paths.
                _syncFolderWatcher.Start(multifolder.SyncFolderPath, new[] { multifolder.DownloadsFolderPath });
            }
        }

        private List<string> PrepareIgnoredFolders(string downloadsFolderPath)
        {
            var ignoredFolders = new List<string>();
            ignoredFolders.AddRange(_ignoredFoldersProvider.GetFolders());
            ignoredFolders.Add(downloadsFolderPath);
            return ignoredFolders;
        }
    }
}
