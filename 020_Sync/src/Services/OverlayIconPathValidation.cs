/*
 * Decides whether a path qualifies for a shell overlay icon, and passes the status questions on to
 * the member sync-status analyzer. A path qualifies only when the sync data store and the sync
 * folder are initialized and the path is long enough. It must also lie outside the main and
 * multifolder download folders, and inside either the main sync folder or a multifolder.
 */
using System.Linq;
using Core.Services;
using Core.Sync;
using Sync.MultifolderInterfaces;
using Sync.Persistence;

namespace Sync.Services
{
    public class OverlayIconPathValidation : IOverlayIconPathValidation
    {
        private readonly IMemberSyncStatusAnalyzer _memberSyncStatusAnalyzer;
        private readonly IMultifolderFeatureSyncContext _multifolderFeatureSyncContext;
        private readonly IPathComparisonService _pathComparisonService;
        private readonly ISyncDataStore _syncDataStore;
        private readonly ISyncFolder _syncFolder;

        public OverlayIconPathValidation(ISyncDataStore syncDataStore,
            IMultifolderFeatureSyncContext multifolderFeatureSyncContext,
            IMemberSyncStatusAnalyzer memberSyncStatusAnalyzer, IPathComparisonService pathComparisonService,
            ISyncFolder syncFolder)
        {
            _syncDataStore = syncDataStore;
            _multifolderFeatureSyncContext = multifolderFeatureSyncContext;
            _memberSyncStatusAnalyzer = memberSyncStatusAnalyzer;
            _pathComparisonService = pathComparisonService;
            _syncFolder = syncFolder;
        }

        public bool ShouldShowOverlayIcon(string fullPath)
        {
            return _syncDataStore.IsInitialized() && PathIsValid(fullPath);
        }

        public bool SyncErrorForFileExists(string fullLocalPath)
        {
            return _memberSyncStatusAnalyzer.IsMemberFailed(fullLocalPath);
        }

        public bool IsToSync(string fullLocalPath)
        {
            return _memberSyncStatusAnalyzer.IsMemberToSync(fullLocalPath);
        }

        private bool PathIsValid(string path)
        {
            // Anything of three characters or fewer is rejected: "C:\" has length 3 and is
            // refused, while "C:\a" with length 4 goes on to the later checks.
            if (PathTooShort(path))
            {
                return false;
            }

            if (!_syncFolder.IsInitialized())
            {
                return false;
            }

            if (string.IsNullOrWhiteSpace(_syncFolder.SyncFolderPath))
            {
                return false;
            }

            // The download folder is checked before sync-folder membership, so a download folder
            // nested inside the sync folder still gets no icon.
            if (_pathComparisonService.IsSubPath(_syncFolder.DownloadsFolderPath, path))
            {
                return false;
            }

            // The same exclusion is applied to the download folder of each multifolder.
            if (IsSubPathOfMultifolderDownloadFolder(path))
            {
                return false;
            }

            return PathInSyncFolder(path);
        }

        private static bool PathTooShort(string path)
        {
            return string.IsNullOrEmpty(path) || !(path.Length > 3);
        }

        private bool PathInSyncFolder(string path)
        {
            // A path inside a multifolder qualifies even when it is outside the main sync folder;
            // otherwise it must be a subpath of the main sync folder.
            if (_multifolderFeatureSyncContext.IsMultifolderPath(path))
            {
                return true;
            }

            return _pathComparisonService.IsSubPath(_syncFolder.SyncFolderPath, path);
        }

        private bool IsSubPathOfMultifolderDownloadFolder(string path)
        {
            return _multifolderFeatureSyncContext.GetSyncFolders()
                .Any(multifolder => _pathComparisonService.IsSubPath(multifolder.DownloadsFolderPath, path));
        }
    }
}
