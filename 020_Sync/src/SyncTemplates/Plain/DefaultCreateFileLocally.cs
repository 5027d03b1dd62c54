/*
 * Downloads a remote plain file into a cache file and checks it against the remote content hash.
 * It then hands the file to the file service, which puts it at the member's local path. The
 * returned data carries the Pid, the computed hash and the Luid read from the cache file. A hash
 * mismatch ends in DownloadFileFailedException. A failed move also ends in
 * DownloadFileFailedException, after the cache file has been deleted.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Common.DB.Models;
using Common.Exceptions;
using Common.Logging;
using Core.Services;
using Sync.Persistence.DataTransferObjects;
using Sync.Services;

namespace Sync.SyncTemplates.Plain
{
    public class DefaultCreateFileLocally : ICreateFileLocally
    {
        readonly IFileService _fileService;
        readonly IHashSyncService _hashSyncService;
        readonly ILogger _logger;
        readonly ISafeIoService _safeIoService;
        readonly ISyncDownloadService _syncDownloadService;

        public DefaultCreateFileLocally
        (
            ILogger logger,
            IFileService fileService,
            ISafeIoService safeIoService,
            ISyncDownloadService syncDownloadService,
            IHashSyncService hashSyncService
        )
        {
            _logger = logger;
            _fileService = fileService;
            _safeIoService = safeIoService;
            _syncDownloadService = syncDownloadService;
            _hashSyncService = hashSyncService;
        }

        public async Task<FileCreationData> CreateAsync(ApiMember apiMember, IReadonlyLocalMember localMember, CancellationToken ct)
        {
            _logger.Info($"R2LCreate plain file '{apiMember.Name}', Pid: '{apiMember.Pid}'");
            var cacheFileFullPath = CreateCacheFile(localMember);
            var fileCreationData = await DownloadFile(cacheFileFullPath, apiMember, localMember, ct);
            // The Luid is taken from the cache path before the completion step handles that file.
            fileCreationData.LocalMemberLuid = _fileService.GetLuid(cacheFileFullPath);
            var filePathNew = apiMember.LocalPath;
            try
            {
                _fileService.HandleFileDownloadCompleted(cacheFileFullPath, filePathNew,apiMember.ModificationTime);
            }
            catch (MoveCachedFileFailedException)
            {
                // The cache file is removed so a failed move leaves no copy behind, and the caller
                // gets the same error kind as for a failed download.
                _safeIoService.DeleteFile(cacheFileFullPath);
                throw new DownloadFileFailedException(Common.Enumerations.OperationExecutionError.DownloadFileException);
            }
            return fileCreationData;
        }

        string CreateCacheFile(IReadonlyLocalMember localMember)
        {
            var cachedFileFullPath = _fileService.GetCachedFileFullPath(localMember);

            // A false result from CreateFile becomes an IOException, so nothing is downloaded.
            if (!_safeIoService.CreateFile(cachedFileFullPath))
            {
                throw new IOException($"Can't create file {cachedFileFullPath}");
            }

            return cachedFileFullPath;
        }

        async Task<FileCreationData> DownloadFile(string fullFilePath, ApiMember apiMember, IReadonlyLocalMember localMember, CancellationToken cancellationToken)
        {
            await _syncDownloadService.DownloadFileContent(cancellationToken, fullFilePath, localMember.Pid, localMember.Size);
            // Checked right after the download so a canceled transfer is neither hashed nor
            // reported as a hash mismatch.
            cancellationToken.ThrowIfCancellationRequested();
            var locaMemberChash = _hashSyncService.GetFileChashString(fullFilePath);
            // The content is fetched by the local member's Pid and size but must match the
            // ApiMember's Chash, so remote content that changed since that listing fails here.
            if (locaMemberChash != apiMember.Chash)
            {
                _logger.Info($"Downloaded file {apiMember.Name} has another chash than cloud file with pid {apiMember.Pid} before download");
                throw new DownloadFileFailedException(Common.Enumerations.OperationExecutionError.DownloadFileException);
            }

            return new FileCreationData()
            {
                Pid = apiMember.Pid,
                LocalMemberChash = locaMemberChash
            };
        }
    }
}
