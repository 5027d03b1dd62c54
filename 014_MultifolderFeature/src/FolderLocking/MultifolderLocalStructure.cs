/*
 * Manages the local downloads folder of each multifolder. At startup it creates and locks that
 * folder for every stored multifolder whose directory exists and still resolves to the recorded
 * member LUID. On request it locks, unlocks or removes it for a single folder, or unlocks it for
 * all stored roots. Each path is first turned into an ISyncFolder by the path item factory and
 * checked for existence before the downloads folder service is called; single-folder lock and
 * unlock also require a registered multifolder. Failed checks are logged as warnings and skipped
 * rather than thrown, and crypt export lookups are passed on to the crypt query.
 */
using Common.Logging;
using MultifolderFeature.Common.DataAccess;
using MultifolderFeature.Common.Model;
using MultifolderFeature.Crypt;
using Core.Services;
using Core.Sync;

namespace MultifolderFeature.FolderLocking;

public class MultifolderLocalStructure : IMultifolderLocalStructure
{
    private readonly IMultifolderDataAccessFactory _multifolderDataAccessFactory;
    private readonly ILogger _logger;
    private readonly App.Core.Services.IDownloadsFolderService _downloadsFolderService;
    private readonly IMultifolderPathItemFactory _multifolderPathItemFactory;
    private readonly ICryptExportPathQuery _cryptExportPathQuery;
    private readonly ILuidFactory _luidFactory;

    public MultifolderLocalStructure(
        IMultifolderDataAccessFactory multifolderDataAccessFactory,
        App.Core.Services.IDownloadsFolderService downloadsFolderService,
        IMultifolderPathItemFactory multifolderPathItemFactory,
        ILuidFactory luidFactory,
        ICryptExportPathQuery cryptExportPathQuery, ILogger logger)
    {
        _multifolderDataAccessFactory = multifolderDataAccessFactory;
        _logger = logger;
        _cryptExportPathQuery = cryptExportPathQuery;
        _luidFactory = luidFactory;
        _multifolderPathItemFactory = multifolderPathItemFactory;
        _downloadsFolderService = downloadsFolderService;
    }

    public void InitializeMultifolderInfrastructure()
    {
        IEnumerable<IMultifolder> multifolderItems = _multifolderDataAccessFactory
            .AllMultifolders()
            .Execute();

        foreach (IMultifolder item in multifolderItems)
        {
            ISyncFolder syncFolder = _multifolderPathItemFactory.CreateByPath(item.LocalPath);

            // The operation value only changes the text of the warning logged when the folder is
            // missing.
            bool directoryExists = DirectoryExists(syncFolder, FolderLockerOperation.Lock);

            // A folder whose path exists but now resolves to a different LUID than the stored
            // LocalMemberLuid is left unlocked.
            if (directoryExists && !PathIsSameButTargetingDirectoryHasChanged(item))
            {
                // On every lock path in this class, Ensure runs before Lock.
                _downloadsFolderService.EnsureDownloadsFolder(syncFolder.DownloadsFolderPath);
                _downloadsFolderService.LockDownloadsFolder(syncFolder);

                _logger.Info($"locked {item}");
            }
        }
    }

    private bool PathIsSameButTargetingDirectoryHasChanged(IMultifolder multifolderItem)
    {
        // The LUIDs are compared by plain string equality, so any differing value from
        // SafeGetLuidByPath counts as changed.
        string luidByCurrentDirectory = _luidFactory.SafeGetLuidByPath(multifolderItem.LocalPath);
        return luidByCurrentDirectory != multifolderItem.LocalMemberLuid;
    }

    public void UninitializeSingleMultifolderInfrastructure(string folderPath)
    {
        // Unlike lock and unlock, removal runs no registration or existence check. Any exception
        // it throws is logged and swallowed, so the caller continues.
        var multifolder = _multifolderPathItemFactory.CreateByPath(folderPath);

        try
        {
            _downloadsFolderService.RemoveDownloadsFolder(multifolder);
        }
        catch (Exception e)
        {
            _logger.Error("Failed to delete remove folder", e);
        }
    }

    public void UnlockAllMultifolder()
    {
        // Works from the stored root paths rather than the full records and, unlike
        // initialization, does not compare LUIDs.
        List<string> multifolderItems = _multifolderDataAccessFactory.MultifolderRootPaths().Execute();

        foreach (string item in multifolderItems)
        {
            ISyncFolder multifolderItemSyncFolder = _multifolderPathItemFactory.CreateByPath(item);
            bool directoryExists = DirectoryExists(multifolderItemSyncFolder, FolderLockerOperation.Lock);

            if (!directoryExists)
            {
                continue;
            }

            // Unlocking does not ensure the downloads folder first, unlike the lock paths.
            _downloadsFolderService.UnlockDownloadsFolder(multifolderItemSyncFolder);

            _logger.Info("locked " + item);
        }
    }

    public void LockSingleMultifolder(string folderPath)
    {
        ISyncFolder multifolder = _multifolderPathItemFactory.CreateByPath(folderPath);

        // Returns after a logged warning if the path is not a registered multifolder or does not
        // exist.
        if (!IsValidMultifolder(multifolder, FolderLockerOperation.Lock))
        {
            return;
        }

        _downloadsFolderService.EnsureDownloadsFolder(multifolder.DownloadsFolderPath);
        _downloadsFolderService.LockDownloadsFolder(multifolder);

        _logger.Info("lock " + folderPath);
    }

    public void UnlockSingleMultifolder(string folderPath)
    {
        ISyncFolder multifolder = _multifolderPathItemFactory.CreateByPath(folderPath);

        if (!IsValidMultifolder(multifolder, FolderLockerOperation.Unlock))
        {
            return;
        }

        _downloadsFolderService.UnlockDownloadsFolder(multifolder);

        _logger.Info("unlock " + folderPath);
    }

    /// <summary>
    /// Delegates unchanged to the crypt query. An empty string means there is no containing
    /// multifolder or no relative part.
    /// </summary>
    public string GetCryptExportPath(string source, string target)
    {
        return _cryptExportPathQuery.GetPath(source, target);
    }

    /// <summary>
    /// Returns true when the folder exists. Otherwise it logs a warning with the operation and
    /// folder path, then returns false.
    /// </summary>
    private bool DirectoryExists(ISyncFolder multifolder, FolderLockerOperation operation)
    {
        if (multifolder.Exists())
        {
            return true;
        }

        _logger.Warn($"Cannot {operation} Multifolder {multifolder.SyncFolderPath}. Folder does not exist.");

        return false;
    }

    /// <summary>
    /// Registration is checked first through a database query. The existence check runs only for
    /// registered folders, so each call logs at most one warning.
    /// </summary>
    private bool IsValidMultifolder(ISyncFolder multifolder, FolderLockerOperation operation)
    {
        bool isMultifolder = _multifolderDataAccessFactory.IsMultifolderQuery(multifolder.SyncFolderPath).Execute();

        if (!isMultifolder)
        {
            _logger.Warn($"Cannot {operation} folder {multifolder.SyncFolderPath}. Folder is no multifolder.");
            return false;
        }

        return DirectoryExists(multifolder, operation);
    }
}
