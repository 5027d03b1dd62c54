/*
 * Works out where a copied folder would land: inside the current user's alias folder, under the
 * source's last path segment.
 */
using Common.Adapter;
using Common.IoC;
using Common.UserManagement;
using System.IO;

namespace App.Core.Services;

public class CopyToSyncFolderService : ICopyToSyncFolderService
{
    private readonly IUserCache _userCache;
    private readonly IDirectoryInfoFactory _directoryInfoFactory;

    public CopyToSyncFolderService(IUserCache userCache, IDirectoryInfoFactory directoryInfoFactory)
    {
        _userCache = userCache;
        _directoryInfoFactory = directoryInfoFactory;
    }

    public string GetCopyDestination(string path)
    {
        var syncFolder = _userCache.GetCurrentUser();
        // No current user, or a blank sync folder path, yields null instead of a destination.
        if (syncFolder == null)
        {
            return null;
        }

        if (string.IsNullOrWhiteSpace(syncFolder.SyncFolderPath))
        {
            return null;
        }

        var directoryInfo = _directoryInfoFactory.NewDirectoryInfo(path);
        // Only the source's name is used. For example, a source ending in "Reports" yields the
        // alias folder path joined with "Reports".
        var pathWithFolderName = Path.Combine(syncFolder.CurrentAliasFolderPath, directoryInfo.Name);
        return pathWithFolderName;
    }
}
