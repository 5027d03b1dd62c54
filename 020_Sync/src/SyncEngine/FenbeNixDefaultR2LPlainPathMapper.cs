/*
 * Maps a server path to a local path by replacing the user's API sync root prefix with the local
 * sync folder, both read from the sync data store on each call. The server root itself maps to the
 * sync folder. Any other result is rejected with ArgumentException unless it resolves to the sync
 * folder or somewhere below it.
 */
using System;
using System.IO;
using Sync.Persistence;
using Sync.Synchronization.SyncEngine;

namespace Sync.SyncEngine;

public class FenbeNixDefaultR2LPlainPathMapper : IR2LPlainPathMapper
{
    private readonly ISyncDataStore _syncDataStore;

    public FenbeNixDefaultR2LPlainPathMapper(ISyncDataStore syncDataStore)
    {
        _syncDataStore = syncDataStore;
    }

    public string ToLocalPath(string serverPath)
    {
        string home = _syncDataStore.CurrentApiSyncRootPath;
        string root = _syncDataStore.SyncFolder.SyncFolderPath;

        // The root check is an exact string comparison, so any difference in case or trailing
        // slash falls through to the prefix cut.
        if (IsRoot(serverPath, home))
            return root;

        string relativeLocalPath = GetRelativeLocalPath(serverPath, home);

        return CombineWithinRoot(root, relativeLocalPath);
    }

    /// <summary>
    /// Both paths are made absolute, with an empty value standing for the current directory, and
    /// compared without case. For root "C:\Sync", a relative path "..\x" resolves to "C:\x" and
    /// throws, while "b" gives "C:\Sync\b".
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

    private static bool IsRoot(string serverPath, string home)
    {
        return serverPath == home;
    }

    private static string GetRelativeLocalPath(string serverPath, string home)
    {
        string path = serverPath;
        // Cuts off home and the slash after it, for example home "/a" and "/a/b/c" give "b\c" on
        // Windows ("b/c" elsewhere).
        // This assumes serverPath starts with home followed by "/".
        int rootDirLength = (home + "/").Length;
        return path.Substring(rootDirLength, path.Length - rootDirLength).Replace('/', Path.DirectorySeparatorChar);
    }
}
