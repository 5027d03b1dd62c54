/*
 * Manages a sync folder's downloads folder and hidden files. The folder is created on demand with
 * the Hidden and NotContentIndexed attributes, locked and unlocked through the folder lock
 * manager, and deleted recursively. Lock and unlock do nothing when the sync folder path is blank.
 */
using Common.Adapter;
using Common.Logging;
using Core.Services;

using System.IO;

using ISyncFolder = Core.Sync.ISyncFolder;

namespace App.Core.Services;

public class DownloadsFolderService : IDownloadsFolderService
{
    private readonly ISafeIoService _safeIoService;
    private readonly IDirectory _directory;
    private readonly IFile _file;
    private readonly ILogger _logger;
    private readonly IFolderLockManager _folderLockManager;

    public DownloadsFolderService(ISafeIoService safeIoService, IDirectory directory, IFile file, IFolderLockManager folderLockManager, ILogger logger)
    {
        _safeIoService = safeIoService;
        _directory = directory;
        _file = file;
        _logger = logger;
        _folderLockManager = folderLockManager;
    }

    private void EnsureFolderExistsInternal(string path)
    {
        // Attributes are set only on a folder created here; an existing folder keeps whatever
        // attributes it has.
        if (!_directory.Exists(path))
        {
            _directory.CreateDirectory(path);
            _safeIoService.SetDirectoryAttributes(path, FileAttributes.Hidden);
            _safeIoService.SetDirectoryAttributes(path, FileAttributes.NotContentIndexed);
        }
    }

    public void EnsureFile(string filePath)
    {
        // An existing file is left as it is, attributes included, so the call can be repeated.
        if (_file.Exists(filePath))
        {
            return;
        }
        _safeIoService.CreateFile(filePath);
        _safeIoService.SetFileAttributes(filePath, FileAttributes.Hidden);
        _safeIoService.SetFileAttributes(filePath, FileAttributes.NotContentIndexed);
    }

    public void EnsureDownloadsFolder(string path)
    {
        EnsureFolderExistsInternal(path);
    }

    public void LockDownloadsFolder(ISyncFolder syncFolder)
    {
        // A blank SyncFolderPath ends here with a warning. Otherwise the downloads folder is
        // created if needed before it is locked, so Lock gets an existing path.
        if (string.IsNullOrWhiteSpace(syncFolder.SyncFolderPath))
        {
            _logger.Warn("Cannot lock downloads folder, because downloads folder is not defined");
            return;
        }
        EnsureFolderExistsInternal(syncFolder.DownloadsFolderPath);
        _folderLockManager.Lock(syncFolder.DownloadsFolderPath);
        _logger.Info("locked downloads folder");
    }

    public void UnlockDownloadsFolder(ISyncFolder syncFolder)
    {
        // Unlike locking, a blank sync folder path returns with no log entry.
        if (string.IsNullOrWhiteSpace(syncFolder.SyncFolderPath))
        {
            return;
        }
        _folderLockManager.Unlock(syncFolder.DownloadsFolderPath);
        _logger.Info("unlocked downloads folder");
    }

    public void RemoveDownloadsFolder(ISyncFolder syncFolder)
    {
        // Deletion is recursive. A missing folder only logs an info message, and this method does
        // not check SyncFolderPath.
        if (_directory.Exists(syncFolder.DownloadsFolderPath))
        {
            _directory.Delete(syncFolder.DownloadsFolderPath, true);
            return;
        }
        _logger.Info("Cannot delete download folder, because it does not exist");
    }
}
