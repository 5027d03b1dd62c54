using System;
using Common.DB.Models;
using Common.DB.Models.BaseModels;

namespace Sync.Services;

public interface IFileService
{
    /// <summary>
    /// Returns the path of the cache file kept for a local member.
    /// </summary>
    string GetCachedFileFullPath(IReadonlyLocalMember localMember);
    void EnsureExistingCacheFile(string fileFullPath);
    string CreateCacheFile(IReadonlyLocalMember localMember);
    /// <summary>
    /// Called once a download into cacheFullPath has finished. The file at fileFullPath gets the
    /// given modification time.
    /// </summary>
    void HandleFileDownloadCompleted(string cacheFullPath, string fileFullPath, DateTime modificationTime);
    /// <summary>
    /// If a file with the given location exists, the Luid is returned.
    /// If the file does not exist, an InvalidOperationException is thrown.
    /// </summary>
    string GetLuid(string systemPath);

    /// <summary>
    /// If a file with the given location exists, the Luid is returned.
    /// If the file does not exist, NULL is returned!
    /// </summary>
    string TryGetLuid(string systemPath);
    /// <summary>
    /// Refreshes the stored file information of the member from the file at pathToFile.
    /// </summary>
    bool UpdateFileInfos(IReadonlyBaseMember member, string pathToFile);
    void Move(string oldPath, string newPath, bool isFolder);
}
