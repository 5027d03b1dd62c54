/*
 * Decides which context-menu entries to offer for a local path: copy, create share or edit share.
 * Each public check gathers state from the sync folder, the multifolder context, the share
 * service, the user cache and the sync communicator, and reduces it to a bool. Any exception
 * yields false. The share checks first require a path that is inside the sync folder or a
 * multifolder, outside the downloads folder and free of sync errors. They then decide on the
 * status of the share stored for that path.
 */
using Autofac;
using Common.Adapter;
using Common.Crypt;
using Common.Services.AppService;
using Common.UserManagement;
using Core.MultifolderInterfaces;
using System;
using System.Linq;
using App.Core.IPC;
using App.Core.Models;
using Common.Logging;
using Core.Sync;
using Core.Services;

namespace App.Core.Services;

public class ShellExtensionsService : IShellExtensionsService
{
    /// <summary>
    /// Paths of this length or shorter are rejected, so a drive root like "C:\" (3 chars) fails
    /// while "C:\a" (4 chars) passes.
    /// </summary>
    private const int ShortestPathLength = 3;

    private readonly ILogger _logger;
    private readonly IShareService _shareService;
    private readonly ISyncFolder _syncFolder;
    private readonly IUserCache _userCache;
    private readonly IAppService _appService;
    private readonly IAppToSyncCommunicator _appToSyncCommunicator;
    private readonly IMultifolderFeatureContext _multifolderFeatureContext;
    private readonly IPathComparisonService _pathComparisonService;
    private readonly IDirectoryInfoFactory _directoryInfoFactory;
    private readonly ICryptFeatureFlag _cryptFeatureFlag;

    public ShellExtensionsService(ILogger logger, IShareService shareService,
        IUserCache userCache, IAppService appService, IAppToSyncCommunicator appToSyncCommunicator,
        IMultifolderFeatureContext multifolderFeatureContext, 
        IPathComparisonService pathComparisonService, IDirectoryInfoFactory directoryInfoFactory,
        ISyncFolder syncFolder,ICryptFeatureFlag cryptFeatureFlag)
    {
        _logger = logger;
        _shareService = shareService;
        _userCache = userCache;
        _appService = appService;
        _appToSyncCommunicator = appToSyncCommunicator;
        _multifolderFeatureContext = multifolderFeatureContext;
        _pathComparisonService = pathComparisonService;
        _directoryInfoFactory = directoryInfoFactory;
        _syncFolder = syncFolder;
        _cryptFeatureFlag = cryptFeatureFlag;
    }

    /// <summary>
    /// A path qualifies only if it is long enough, a sync folder is configured, it is not under the
    /// downloads folder, and it lies in the sync folder or a multifolder. The downloads test runs
    /// before the containment test, so it wins even when the downloads folder sits inside the sync
    /// folder.
    /// </summary>
    private bool PathIsValid(string path)
    {
        if (PathTooShort(path))
        {
            return false;
        }

        if (string.IsNullOrWhiteSpace(_syncFolder.SyncFolderPath))
        {
            return false;
        }

        if (_pathComparisonService.IsSubPath(_syncFolder.DownloadsFolderPath, path))
        {
            return false;
        }

        return PathInSyncFolder(path) || PathIsInMultifolder(path);
    }

    private bool PathIsInvalidOrSyncErrorExists(string fullPath)
    {
        return !PathIsValid(fullPath) || SyncErrorForFileExists(fullPath);
    }

    /// <summary>
    /// Only "valid" and "expired" shares can be edited. A share whose status is neither of these
    /// nor "invalid" can be neither edited nor created.
    /// </summary>
    private static bool ShareExistsAndIsValid(Share share)
    {
        return share != null && (share.Status == "valid" || share.Status == "expired");
    }

    /// <summary>
    /// Create is offered when no share exists for the path or when the existing one has status
    /// "invalid".
    /// </summary>
    private static bool ShareNotExistsOrIsInValid(Share share)
    {
        return share == null || share.Status == "invalid";
    }

    private bool SyncErrorForFileExists(string fullLocalPath)
    {
        return _appToSyncCommunicator.IsMemberFailed(fullLocalPath);
    }

    /// <summary>
    /// Copy is offered only for paths outside the sync folder that are neither named like a
    /// multifolder nor inside one. Any exception hides the entry.
    /// </summary>
    public bool CanShowCopyMenu(string path)
    {
        try
        {
            if (PathTooShort(path))
            {
                return false;
            }

            if (string.IsNullOrWhiteSpace(_syncFolder.SyncFolderPath))
            {
                return false;
            }

            return !PathInSyncFolder(path) && !NameIsMultifolder(path) && !PathIsInMultifolder(path);
        }
        catch
        {
            return false;
        }
    }

    private bool PathInSyncFolder(string lowerPath)
    {
        var lowerSyncFolder = _syncFolder.SyncFolderPath.ToLower();
        return _pathComparisonService.IsSubPath(lowerSyncFolder, lowerPath);
    }

    private bool NameIsMultifolder(string path)
    {
        // Only the last path segment is compared, case-insensitively, against the multifolder
        // names, so a folder with such a name matches wherever it lives.
        var lowerName = _directoryInfoFactory.NewDirectoryInfo(path).Name.ToLower();
        return _multifolderFeatureContext.GetMultifolderNames().Select(multifolder => multifolder.ToLower())
            .ToHashSet().Contains(lowerName);
    }

    private bool PathIsInMultifolder(string path)
    {
        return _multifolderFeatureContext.GetMultifolderPaths().Any(multifolderPath =>
            _pathComparisonService.IsSubPath(multifolderPath, path));
    }

    private static bool PathTooShort(string path)
    {
        // Null counts as too short, so callers need no separate null check.
        return path == null || !(path.Length > ShortestPathLength);
    }

    /// <summary>
    /// Used by both the create and the edit checks. It rejects invalid paths, paths with a sync
    /// error, and the team folder root when team folder sync is on. Otherwise it applies the given
    /// predicate to the share stored for the path, which may be null.
    /// </summary>
    private bool CanShowShareContextMenu(string fullPath, InMemoryUser user,
        Func<Share, bool> conditionFuncParam)
    {
        if (PathIsInvalidOrSyncErrorExists(fullPath) || IsRootWithTeamFolderEnabled(fullPath, user))
        {
            return false;
        }

        var share = _shareService.GetByPath(fullPath);
        return conditionFuncParam(share);
    }

    private bool IsRootWithTeamFolderEnabled(string fullPath, InMemoryUser user)
    {
        return user.IsTeamFolderSyncEnabled && AreSamePaths(fullPath, user.TeamFolderRootPath);
    }

    public bool CanCreateShare(string fullPath)
    {
        try
        {
            if (!_userCache.TryGetCurrentUser(out var user))
            {
                return false;
            }

            // The sync folder root itself can be shared only when the app service allows it.
            if (IsRootFolder(fullPath) && !_appService.IsRootFolderShareable)
            {
                return false;
            }

            if (IsCryptElement(fullPath))
            {
                return false;
            }

            return CanShowShareContextMenu(fullPath, user, ShareNotExistsOrIsInValid);
        }
        catch (Exception e)
        {
            // The failure is logged as a warning with the path, and the check falls back to false
            // below.
            _logger.Warn("Failed to check CanCreateShare for {0}", fullPath, e);
        }

        return false;
    }

    private bool IsCryptElement(string fullPath)
    {
        return _cryptFeatureFlag.IsEnabled && _appToSyncCommunicator.IsCryptElement(fullPath);
    }

    private bool IsRootFolder(string fullPath)
    {
        return !string.IsNullOrWhiteSpace(_syncFolder.SyncFolderPath) &&
               AreSamePaths(fullPath, _syncFolder.SyncFolderPath);
    }

    private static bool AreSamePaths(string path, string other)
    {
        // Trailing backslashes and case are both ignored, so "C:\Sync\" equals "c:\sync". A null
        // argument throws here, and the public checks catch it.
        return string.Equals(path.TrimEnd('\\'), other.TrimEnd('\\'), StringComparison.OrdinalIgnoreCase);
    }

    public bool CanEditShare(string fullPath)
    {
        try
        {
            if (!_userCache.TryGetCurrentUser(out var user))
            {
                return false;
            }

            if (IsCryptElement(fullPath))
            {
                return false;
            }

            // Unlike creating, editing is not blocked for the sync folder root.
            return CanShowShareContextMenu(fullPath, user, ShareExistsAndIsValid);
        }
        catch (Exception e)
        {
            _logger.Warn("Failed to check CanEditShare for {0}", fullPath, e);
        }

        return false;
    }
}
