using System;
using System.Linq;
using Common.Adapter;
using Common.UserManagement;

namespace Sync.Services;

/// <summary>
/// The folders of the current user's alias folder that the exclusion blacklist keeps out of the
/// sync (the user's hidden folder), so the watcher raises no events for them.
/// </summary>
public class IgnoredFoldersProvider : IIgnoredFoldersProvider
{
    private readonly IDirectory _directory;
    private readonly IUserCache _userCache;

    public IgnoredFoldersProvider(IUserCache userCache, IDirectory directory)
    {
        _userCache = userCache;
        _directory = directory;
    }

    public string[] GetFolders()
    {
        if (!_userCache.TryGetCurrentUser(out var user) || string.IsNullOrEmpty(user.CurrentAliasFolderPath)
            || !_directory.Exists(user.CurrentAliasFolderPath))
        {
            return Array.Empty<string>();
        }

        var blacklist = new ExclusionBlacklist(user);
        return _directory.EnumerateDirectories(user.CurrentAliasFolderPath).Where(blacklist.IsExcludedByCertainPath).ToArray();
    }
}
