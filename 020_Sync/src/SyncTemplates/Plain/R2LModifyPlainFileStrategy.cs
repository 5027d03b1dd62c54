/*
 * Applies a remote change to an existing plain local file by transferring only the chunks that
 * differ. R2LModify first asks the patch provider for the patches, by comparing the local file
 * with the remote chash and size. It then stages the downloaded chunks in a cache file in the
 * downloads folder, named by the member's FileGuid. After checking that the local file's size and
 * mtime still match the stored record, it resizes the sync-folder file to the remote size and
 * copies each patch range from the cache into it. The cache file is deleted on success and on
 * FileChangedLocallyDuringR2LModifyException. Other exceptions propagate and leave it in place.
 */
using Common.Adapter;
using Common.DB.Models;
using Common.Logging;
using Core.Services;
using Core.Utils;
using Sync.Persistence;
using Sync.Services;
using Sync.Synchronization.SyncTemplates;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace Sync.SyncTemplates.Plain;

public class R2LModifyPlainFileStrategy : IR2LModifyFileStrategy
{
    public delegate void DownloadToCacheCompletedEventHandler();
    /// <summary>
    /// The event is static, so handlers see completions from every instance. It fires after each
    /// file's chunks are flushed to the cache.
    /// </summary>
    public static event DownloadToCacheCompletedEventHandler DownloadToCacheCompletedEvent;
    private readonly IFile _file;
    private readonly IFileService _fileService;
    private readonly IHashSyncService _hashSyncService;
    private readonly ILogger _logger;
    private readonly IR2LPatchProvider _r2LPatchProvider;
    private readonly ISyncDataStore _syncDataStore;
    private readonly ISyncDownloadService _syncDownloadService;
    private readonly IWin32FileApi _win32FileApi;

    public R2LModifyPlainFileStrategy(ILogger logger, IFile file, ISyncDataStore syncDataStore, IFileService fileService, IR2LPatchProvider r2LPatchProvider, ISyncDownloadService syncDownloadService, IHashSyncService hashSyncService, IWin32FileApi win32FileApi)
    {
        _logger = logger;
        _file = file;
        _syncDataStore = syncDataStore;
        _fileService = fileService;
        _r2LPatchProvider = r2LPatchProvider;
        _syncDownloadService = syncDownloadService;
        _hashSyncService = hashSyncService;
        _win32FileApi = win32FileApi;
    }

    public async Task R2LModify(ApiMember apiMember, LocalMember localMember, CancellationToken ct)
    {
        _logger.Info($"R2LModify Plain File '{apiMember.Name}', Pid: '{apiMember.Pid}'");

        var patchesToDownload = await GetPatchesToDownload(apiMember, ct);

        var downloadsFolder = _syncDataStore.SyncFolder.DownloadsFolderPath;
        var cacheFilePath = Path.Combine(downloadsFolder, localMember.FileGuid);
        _fileService.EnsureExistingCacheFile(cacheFilePath);

        // Failure to make the file sparse is logged and ignored, and patching continues on a
        // regular file.
        TryConvertToSparseFile(cacheFilePath);

        try
        {
            await R2LModifyInternal(apiMember, localMember, ct, cacheFilePath, patchesToDownload);
        }
        catch (FileChangedLocallyDuringR2LModifyException)
        {
            // The cache file is removed before rethrowing, so the caller still sees the
            // local-change exception.
            DeleteCacheFile(cacheFilePath);
            throw;
        }

        DeleteCacheFile(cacheFilePath);
    }

    public long GetNewLocalSize(ApiMember apiMember)
    {
        return apiMember.Size;
    }

    private void TryConvertToSparseFile(string cacheFilePath)
    {
        try
        {
            _win32FileApi.ConvertToSparseFile(cacheFilePath);
        }
        catch
        {
            _logger.Info("Could not convert cache file to sparse file, patching without sparse");
        }
    }

    private async Task R2LModifyInternal(ApiMember apiMember, LocalMember localMember, CancellationToken ct, string cacheFilePath, System.Collections.Generic.List<Patch> patchesToDownload)
    {
        // The cache file stays locked exclusively through both the download and the copy into the
        // sync-folder file.
        using (var cacheFileStream = _file.Open(cacheFilePath, FileMode.Open, FileAccess.ReadWrite, FileShare.None))
        {
            await DownloadRequiredChunks(apiMember, ct, patchesToDownload, cacheFileStream);

            UpdateOriginalFileFromCacheFile(cacheFileStream, apiMember.LocalPath, patchesToDownload, apiMember.Size, localMember);
        }
    }

    private async Task DownloadRequiredChunks(ApiMember apiMember, CancellationToken ct, System.Collections.Generic.List<Patch> patchesToDownload, IFileStream cacheFileStream)
    {
        foreach (var patch in patchesToDownload)
        {
            // A chunk is skipped when the bytes already in the cache at its offset hash to the
            // patch's RemoteChash.
            if (!ChunkAlreadyDownloaded(cacheFileStream, patch))
            {
                await DownloadToCache(cacheFileStream, patch, apiMember.Pid, ct);
            }
        }

        // Flushing to disk and rewinding happen before the event fires and before the copy step
        // reads the cache.
        cacheFileStream.Flush(true);
        cacheFileStream.SetPosition(0);
        DownloadToCacheCompletedEvent?.Invoke();
    }

    private bool ChunkAlreadyDownloaded(IFileStream cacheFileStream, Patch patch)
    {
        cacheFileStream.Seek((long)patch.Offset, SeekOrigin.Begin);
        var chunkFromCache = new byte[patch.Subsize];
        // Reads Subsize bytes at the patch offset, the same range the copy step reads later.
        cacheFileStream.Read(chunkFromCache, 0, (int)patch.Subsize);

        var chashOfChunkFromCache = GetChashFor(chunkFromCache);

        // Both sides must be in HashToString's string form for this equality to hold.
        return patch.RemoteChash == chashOfChunkFromCache;
    }

    private string GetChashFor(byte[] chunk)
    {
        var chash = _hashSyncService.GetLevel1ChashForChunk(chunk, 0);
        return _hashSyncService.HashToString(chash);
    }

    private void UpdateOriginalFileFromCacheFile(IFileStream cacheFileStream, string syncFolderFilePath, System.Collections.Generic.List<Patch> patchesToDownload, long newFileSize, LocalMember localMember)
    {
        using (var syncFolderFileStream = _file.Open(syncFolderFilePath, FileMode.Open, FileAccess.ReadWrite, FileShare.None))
        {
            // The check runs before any write, so on a mismatch the sync-folder file is left
            // unchanged.
            EnsureFileDidNotChangeLocally(syncFolderFileStream, syncFolderFilePath, localMember);

            // The length is set before patching. Example: a 10 MB local file and an 8 MB remote
            // file give an 8 MB file, which the patches then overwrite within that length.
            syncFolderFileStream.Instance.SetLength(newFileSize);

            foreach (var patch in patchesToDownload)
            {
                cacheFileStream.Seek((long)patch.Offset, SeekOrigin.Begin);
                var chunkFromCache = new byte[patch.Subsize];
                cacheFileStream.Read(chunkFromCache, 0, (int)patch.Subsize);

                syncFolderFileStream.Seek((long)patch.Offset, SeekOrigin.Begin);
                syncFolderFileStream.Write(chunkFromCache, 0, (int)patch.Subsize);
            }
        }
    }

    private void EnsureFileDidNotChangeLocally(IFileStream syncFolderFileStream, string syncFolderFilePath, LocalMember localMember)
    {
        // The open file's length must equal the size recorded for the member.
        if (syncFolderFileStream.Length != localMember.Size)
        {
            throw new FileChangedLocallyDuringR2LModifyException("File size changed");
        }

        // Milliseconds are trimmed from both times, so only differences of a second or more count
        // as a local change.
        if (DateTimeConverter.TrimMilliseconds(_file.GetLastWriteTimeUtc(syncFolderFilePath)) != DateTimeConverter.TrimMilliseconds(localMember.ModificationTime))
        {
            throw new FileChangedLocallyDuringR2LModifyException("Local mtime changed");
        }
    }

    private void DeleteCacheFile(string cacheFileContentPath)
    {
        _file.Delete(cacheFileContentPath);
    }

    private async Task<System.Collections.Generic.List<Patch>> GetPatchesToDownload(ApiMember apiMember, CancellationToken ct)
    {
        // The sync-folder file is opened with shared read/write while patches are computed, unlike
        // the exclusive open used for writing. Chash is assumed non-null.
        using (var syncFolderFilePath = _file.Open(apiMember.LocalPath, FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite))
        {
            return await _r2LPatchProvider.GetPatchesToDownload(syncFolderFilePath, apiMember.Pid, apiMember.Chash!, (ulong)apiMember.Size, ct);
        }
    }

    private async Task DownloadToCache(IFileStream cacheFileStream, Patch patch, string pid, CancellationToken ct)
    {
        // The range requested is Offset with length Subsize. The returned block is written at
        // Offset in full, whatever its length.
        var block = await _syncDownloadService.DownloadRange(ct, pid, (long)patch.Offset, (long)patch.Subsize);

        WriteToStream(cacheFileStream, (long)patch.Offset, block);
    }

    private static void WriteToStream(IFileStream cacheFileStream, long offset, byte[] block)
    {
        cacheFileStream.Seek(offset, SeekOrigin.Begin);
        cacheFileStream.Write(block, 0, block.Length);
    }
}
