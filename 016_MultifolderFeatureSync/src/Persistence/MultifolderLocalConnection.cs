/*
 * Decides whether a multifolder's local folder still belongs to it and can be used, and removes
 * the multifolder's local sync state when it can't. A folder counts as disconnected when its
 * directory is missing, when the LUID found at its path differs from the stored one, or when its
 * downloads folder isn't writable. Remove reloads the member graph with the multifolder's root
 * data before it stops the folder's watcher and drops its sync data store, then invalidates the
 * main Chash.
 */
using Common.DB.Models;
using Common.Services.PathProvider;
using Core.Services;
using Core.Sync;
using MultifolderFeature.Common.Model;
using MultifolderFeature.Sync.Sync;
using Sync.Persistence.SDSManagement;

namespace MultifolderFeature.Sync.Persistence
{
    public class MultifolderLocalConnection : IMultifolderLocalConnection
    {
        private readonly ISafeIoService _safeIoService;
        private readonly IMultifolderPathItemFactory _multifolderPathItemFactory;
        private readonly ILuidFactory _luidFactory;
        private readonly ISyncDataStoreProvider _syncDataStoreProvider;
        private readonly IMultiSyncFolderWatcher _multiSyncFolderWatcher;

        public MultifolderLocalConnection(ILuidFactory luidFactory, IMultifolderPathItemFactory multifolderPathItemFactory, ISafeIoService safeIoService, ISyncDataStoreProvider syncDataStoreProvider, IMultiSyncFolderWatcher multiSyncFolderWatcher)
        {
            _luidFactory = luidFactory;
            _multifolderPathItemFactory = multifolderPathItemFactory;
            _safeIoService = safeIoService;
            _syncDataStoreProvider = syncDataStoreProvider;
            _multiSyncFolderWatcher = multiSyncFolderWatcher;
        }

        public bool IsDisconnected(IMultifolder multifolder)
        {
            // The check short-circuits, so writability is tested only for a folder that exists and
            // has the expected LUID.
            return !FolderExistsLocally(multifolder) || !FolderIsWritable(multifolder.LocalPath);
        }

        public void Remove(IMultifolder multifolder)
        {
            // The member graph is reloaded with this multifolder's root data before its watcher is
            // stopped and its store removed.
            LoadSdsForMultifolderRemoval(multifolder);
            _multiSyncFolderWatcher.StopSingle(multifolder.LocalPath);

            _syncDataStoreProvider.GetSyncDataStoreContainer().RemoveMultifolderSds(multifolder.LocalMemberLuid);
            _syncDataStoreProvider.GetSyncDataStoreContainer().InvalidateMainChash();
        }

        private bool FolderExistsLocally(IMultifolder multifolder)
        {
            if (!_safeIoService.DirectoryExists(multifolder.LocalPath))
            {
                return false;
            }

            // A different folder created at the same path has another LUID, so it still counts as
            // missing.
            return _luidFactory.SafeGetLuidByPath(multifolder.LocalPath).Equals(multifolder.LocalMemberLuid);
        }

        private bool FolderIsWritable(string localPath)
        {
            var remoteMemberSetPath = _multifolderPathItemFactory.CreateByPath(localPath);
            // Writability is checked on the path item's DownloadsFolderPath, not on the
            // multifolder root itself.
            return _safeIoService.IsFolderWritable(remoteMemberSetPath.DownloadsFolderPath);
        }

        private void LoadSdsForMultifolderRemoval(IMultifolder multifolder)
        {
            var syncRunRootData = new SyncRunRootData()
            {
                IsMultifolder = true,
                Luid = multifolder.LocalMemberLuid,
                ApiRootPath = multifolder.RemotePath,
                LocalRootPath = multifolder.LocalPath
            };

            _syncDataStoreProvider.GetSyncDataStore().ReloadMemberGraph(syncRunRootData);
        }
    }
}
