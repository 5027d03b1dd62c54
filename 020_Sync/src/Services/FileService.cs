using System;
using System.IO;
using Common.Adapter;
using Common.DB.Models;
using Common.DB.Models.BaseModels;
using Common.Exceptions;
using Common.Logging;
using Core.Services;
using Sync.Persistence;

namespace Sync.Services;

/// <summary>
/// Files on disk as the sync sees them: the cache files downloads go to (named by the member's
/// FileGuid in the downloads folder of the sync folder), their move into place, and the luid that
/// identifies a file or folder across renames and moves.
/// </summary>
public class FileService : IFileService
{
    private readonly IDirectory _directory;
    private readonly IFile _file;
    private readonly ILogger _logger;
    private readonly ILuidFactory _luidFactory;
    private readonly ISyncDataStore _syncDataStore;

    public FileService(ILogger logger, IFile file, IDirectory directory, ILuidFactory luidFactory,
        ISyncDataStore syncDataStore)
    {
        _logger = logger;
        _file = file;
        _directory = directory;
        _luidFactory = luidFactory;
        _syncDataStore = syncDataStore;
    }

    public string GetCachedFileFullPath(IReadonlyLocalMember localMember)
    {
        return Path.Combine(_syncDataStore.SyncFolder.DownloadsFolderPath, localMember.FileGuid);
    }

    public void EnsureExistingCacheFile(string fileFullPath)
    {
        if (_file.Exists(fileFullPath)) return;

        _directory.CreateDirectory(Path.GetDirectoryName(fileFullPath));
        _file.Create(fileFullPath).Dispose();
    }

    /// <summary>
    /// Starts the download of the member afresh: an old cache file of it is replaced by an empty one.
    /// </summary>
    public string CreateCacheFile(IReadonlyLocalMember localMember)
    {
        var cacheFileFullPath = GetCachedFileFullPath(localMember);
        _directory.CreateDirectory(Path.GetDirectoryName(cacheFileFullPath));
        _file.Create(cacheFileFullPath).Dispose();
        return cacheFileFullPath;
    }

    /// <summary>
    /// The cache file is renamed into place, so it keeps its identity and the luid read from it
    /// before stays valid; a file already at the target is replaced.
    /// </summary>
    public void HandleFileDownloadCompleted(string cacheFullPath, string fileFullPath, DateTime modificationTime)
    {
        try
        {
            // The target is only given up once there is a cache file to take its place.
            if (!_file.Exists(cacheFullPath)) throw new FileNotFoundException("No cache file", cacheFullPath);
            if (_file.Exists(fileFullPath)) _file.Delete(fileFullPath);
            _file.Move(cacheFullPath, fileFullPath);
        }
        catch (Exception e) when (e is IOException or UnauthorizedAccessException)
        {
            throw new MoveCachedFileFailedException($"Can't move '{cacheFullPath}' to '{fileFullPath}'", e);
        }

        _file.SetLastWriteTime(fileFullPath, DateTime.SpecifyKind(modificationTime, DateTimeKind.Utc).ToLocalTime());
    }

    public string GetLuid(string systemPath)
    {
        if (!Exists(systemPath)) throw new InvalidOperationException($"Can't get luid, '{systemPath}' does not exist.");
        return _luidFactory.GetLuidByPath(systemPath);
    }

    public string TryGetLuid(string systemPath)
    {
        return Exists(systemPath) ? _luidFactory.SafeGetLuidByPath(systemPath) : null;
    }

    /// <summary>
    /// Writes the member's modification and creation time to the file; false when the file can't
    /// take them.
    /// </summary>
    public bool UpdateFileInfos(IReadonlyBaseMember member, string pathToFile)
    {
        try
        {
            _file.SetLastWriteTime(pathToFile, DateTime.SpecifyKind(member.ModificationTime, DateTimeKind.Utc).ToLocalTime());
            _file.SetCreationTime(pathToFile, DateTime.SpecifyKind(member.CreationTime, DateTimeKind.Utc).ToLocalTime());
            return true;
        }
        catch (Exception e) when (e is IOException or UnauthorizedAccessException or ArgumentException)
        {
            _logger.Warn($"Can't update file infos of '{pathToFile}'", e);
            return false;
        }
    }

    public void Move(string oldPath, string newPath, bool isFolder)
    {
        if (isFolder) _directory.Move(oldPath, newPath);
        else _file.Move(oldPath, newPath);
    }

    private bool Exists(string path) => _file.Exists(path) || _directory.Exists(path);
}
