/*
 * Maps a server path to a local path under the current user's sync folder, treating "/" as the
 * server root that maps to the folder itself. The relative part is combined with that folder and
 * rejected with ArgumentException when it resolves anywhere other than the folder or below it.
 */
using Common.UserManagement;
using System;
using System.IO;
using Sync.Synchronization.SyncEngine;

namespace Sync.SyncEngine;

public class FenbeNixTeamfolderR2LPlainPathMapper : IR2LPlainPathMapper
{
    private readonly IUserCache _userCache;

    public FenbeNixTeamfolderR2LPlainPathMapper(IUserCache userCache)
    {
        _userCache = userCache;
    }

    public string ToLocalPath(string serverPath)
    {
        // The sync folder is read from the user cache on each call, so a changed folder is used on
        // the next mapping.
        string root = _userCache.GetCurrentUser().SyncFolderPath;

        if (IsRoot(serverPath))
            return root;

        string relativeLocalPath = GetRelativeLocalPath(serverPath);

        return CombineWithinRoot(root, relativeLocalPath);
    }

    /// <summary>
    /// The check allows the root itself and anything under it, comparing absolute paths without
    /// case. For root "D:\Team", "/../x" gives "..\x", which resolves to "D:\x" and throws.
    /// </summary>
    private static string CombineWithinRoot(string root, string relativeLocalPath)
    {
        string combined = Path.Combine(root, relativeLocalPath);
        string fullRoot = Path.GetFullPath(string.IsNullOrEmpty(root) ? "." : root);
        string fullPath = Path.GetFullPath(string.IsNullOrEmpty(combined) ? "." : combined);
        string rootPrefix = Path.EndsInDirectorySeparator(fullRoot) ? fullRoot : fullRoot + Path.DirectorySeparatorChar;

        if (!string.Equals(Path.TrimEndingDirectorySeparator(fullPath), Path.TrimEndingDirectorySeparator(fullRoot), StringComparison.OrdinalIgnoreCase)
            && !fullPath.StartsWith(rootPrefix, StringComparison.OrdinalIgnoreCase))
            throw new ArgumentException("Server path resolves outside the sync folder.", nameof(relativeLocalPath));

        return combined;
    }

    private static bool IsRoot(string serverPath) 
        => serverPath == "/";
    
    private static string GetRelativeLocalPath(string serverPath)
    {
        string path = serverPath;
        // Drops the leading "/" of the root and turns slashes into the local separator, for
        // example "/a/b" becomes "a\b" on Windows.
        int rootDirLength = "/".Length;
        return path[rootDirLength..^0].Replace('/', Path.DirectorySeparatorChar);
    }
}
