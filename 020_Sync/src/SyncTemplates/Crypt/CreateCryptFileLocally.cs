/*
 * Downloads an encrypted cloud file into a local cache file, decrypting it range by range, then
 * moves the result to its local path. The parent key is decrypted up the folder chain and used to
 * decrypt the file's own key. Each downloaded range is decrypted and written at the running plain
 * offset, while the raw encrypted bytes feed a chash calculator. A chash mismatch, a write error
 * or a failed move ends in DownloadFileFailedException. An out-of-space write error instead ends
 * in InsufficientDiskSpaceException.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Common.Adapter;
using Common.DB.Models;
using Common.Enumerations;
using Common.Exceptions;
using Common.Extensions;
using Common.Logging;
using Core.Services;
using Crypt;
using Sync.Crypt;
using Sync.Persistence.DataTransferObjects;
using Sync.Services;
using Sync.Synchronization;

namespace Sync.SyncTemplates.Crypt
{
    public class CreateCryptFileLocally : ICreateFileLocally
    {
        private readonly IAccumulatingChashCalculatorFactory _accumulatingChashCalculatorFactory;
        private readonly IChunkDecryptor _chunkDecryptor;
        private readonly IChunkSizeProvider _chunkSizeProvider;
        private readonly IContentKeyDecryptorService _contentKeyDecryptorService;
        private readonly IContentKeyEncryptor _contentKeyEncryptor;
        private readonly IFileService _fileService;
        private readonly IFileStreamFactory _fileStreamFactory;
        private readonly ILogger _logger;
        private readonly ISafeIoService _safeIoService;
        private readonly ISyncDownloadService _syncDownloadService;

        public CreateCryptFileLocally(ILogger logger, IFileService fileService, ISafeIoService safeIoService, ISyncDownloadService syncDownloadService,
            IFileStreamFactory fileStreamFactory, IContentKeyDecryptorService contentKeyDecryptorService, IContentKeyEncryptor contentKeyEncryptor, IChunkDecryptor chunkDecryptor, IAccumulatingChashCalculatorFactory accumulatingChashCalculatorFactory,
            IChunkSizeProvider chunkSizeProvider)
        {
            _logger = logger;
            _fileService = fileService;
            _safeIoService = safeIoService;
            _syncDownloadService = syncDownloadService;
            _fileStreamFactory = fileStreamFactory;
            _contentKeyDecryptorService = contentKeyDecryptorService;
            _contentKeyEncryptor = contentKeyEncryptor;
            _chunkDecryptor = chunkDecryptor;
            _accumulatingChashCalculatorFactory = accumulatingChashCalculatorFactory;
            _chunkSizeProvider = chunkSizeProvider;
        }

        /// <summary>
        /// The returned data holds the Pid, the chash computed over the encrypted bytes, the
        /// decrypted size and the cache file's Luid.
        /// </summary>
        public async Task<FileCreationData> CreateAsync(ApiMember apiMember, IReadonlyLocalMember localMember, CancellationToken ct)
        {
            _logger.Info($"R2LCreate crypt file '{apiMember.LocalName}' ('{apiMember.Name}'), Pid: '{apiMember.Pid}'");

            ContentKey parentKeyPlain = _contentKeyDecryptorService.DecryptParentKeyRecursively(localMember);
            ContentKey fileKeyPlain = DecryptFileKey(apiMember, parentKeyPlain);

            string cacheFileFullPath = _fileService.CreateCacheFile(localMember);
            FileCreationData fileCreationData = await DownloadFile(cacheFileFullPath, fileKeyPlain, apiMember, ct);

            // The Luid is read from the cache file before it is moved to the target path.
            fileCreationData.LocalMemberLuid = _fileService.GetLuid(cacheFileFullPath);
            string targetPath = apiMember.LocalPath;
            try
            {
                // A failed move deletes the cache file and is reported as FileIsLocked, so the
                // caller sees a download failure rather than the move exception.
                _fileService.HandleFileDownloadCompleted(cacheFileFullPath, targetPath, apiMember.ModificationTime);
            }
            catch (MoveCachedFileFailedException)
            {
                _safeIoService.DeleteFile(cacheFileFullPath);
                throw new DownloadFileFailedException(OperationExecutionError.FileIsLocked);
            }

            return fileCreationData;
        }

        /// <summary>
        /// The file key is decrypted with the parent key and the member's local name. A
        /// CryptException becomes a download failure with code CryptError, and its crypt error code
        /// is placed in the message.
        /// </summary>
        private ContentKey DecryptFileKey(ApiMember apiMember, ContentKey parentKey)
        {
            try
            {
                return _contentKeyEncryptor.Decrypt(apiMember.KeyFile, parentKey, apiMember.LocalName);
            }
            catch (CryptException e)
            {
                throw new DownloadFileFailedException($"Failed to decrypt file key: {e.CryptErrorCode}", e, OperationExecutionError.CryptError);
            }
        }

        private async Task<FileCreationData> DownloadFile(string fullFilePath, ContentKey fileKey, ApiMember apiMember, CancellationToken ct)
        {
            // The calculator is obtained for the encrypted cloud size, and it receives encrypted
            // bytes below.
            IAccumulatingChashCalculator? chashCalculator = _accumulatingChashCalculatorFactory.GetAccumulatingChashCalculator(apiMember.Size);

            // Two offsets are kept because encrypted and plain lengths differ. apiPosition
            // advances by the requested encrypted range, and plainPosition advances by the length
            // of the decrypted bytes actually written.
            long apiPosition = 0;
            long plainPosition = 0;
            // For a zero-size cloud file the loop never runs: nothing is written, the chash of no
            // data is compared, and the reported size is 0.
            while (apiPosition < apiMember.Size)
            {
                long chunkSize = GetActualDownloadChunkSize(apiPosition, apiMember.Size);
                byte[] apiChunk = await _syncDownloadService.DownloadRange(ct, apiMember.Pid, apiPosition, chunkSize);
                // The decryptor receives the encrypted offset and the total encrypted size along
                // with the range's bytes.
                byte[] plainChunk = _chunkDecryptor.DecryptChunks(fileKey, apiChunk, apiPosition, apiMember.Size);
                // The chash is computed over the encrypted bytes as downloaded, which is what gets
                // compared with the cloud member's chash.
                chashCalculator.AddChunk(apiChunk);
                WriteToFile(fullFilePath, plainChunk, plainPosition);
                plainPosition += plainChunk.Length;
                apiPosition += chunkSize;
            }

            string chash = chashCalculator.CalculateChash();
            // A mismatch with the chash known before the download is reported as FileIsLocked.
            if (chash != apiMember.Chash)
            {
                _logger.Info($"Downloaded file {apiMember.Name} has another chash than cloud file with pid {apiMember.Pid} before download");
                throw new DownloadFileFailedException(OperationExecutionError.FileIsLocked);
            }

            return new FileCreationData
            {
                Pid = apiMember.Pid,
                LocalMemberChash = chash,
                LocalMemberSize = plainPosition
            };
        }

        /// <summary>
        /// Returns the default chunk size, or the remaining byte count when that is smaller. With a
        /// default of 100 and a file size of 250, the requests are 100 at 0, 100 at 100, then 50 at
        /// 200, because 100 + 200 &gt; 250 gives 250 - 200.
        /// </summary>
        private long GetActualDownloadChunkSize(long position, long apiMemberSize)
        {
            long defaultChunkSize = _chunkSizeProvider.GetChunkSize();
            if (ChunkSizeBiggerThanToBeReadSize(defaultChunkSize, position, apiMemberSize))
            {
                return apiMemberSize - position;
            }

            return defaultChunkSize;
        }

        private static bool ChunkSizeBiggerThanToBeReadSize(long defaultChunkSize, long position, long apiMemberSize)
        {
            // The comparison is strict, so a chunk that ends exactly at the file size keeps the
            // default size.
            return defaultChunkSize + position > apiMemberSize;
        }

        /// <summary>
        /// The existing cache file is reopened for every chunk, and the write seeks to the plain
        /// offset first. The share flags let other handles read, write or delete the file while it
        /// is open here.
        /// </summary>
        private void WriteToFile(string existingFilePath, byte[] downloadedBytes, long curPosition)
        {
            try
            {
                using IFileStream fileStream = _fileStreamFactory.NewFileStream(existingFilePath, FileMode.Open, FileAccess.Write,
                    FileShare.Read | FileShare.Write | FileShare.Delete);
                fileStream.Seek(curPosition, SeekOrigin.Begin);
                fileStream.Write(downloadedBytes, 0, downloadedBytes.Length);
            }
            catch (IOException e)
            {
                // An out-of-space IO error becomes InsufficientDiskSpaceException. Every other IO
                // error, and any other exception, is logged and rethrown as a download failure
                // marked FileIsLocked.
                if (e.IsInsufficientDiskSpace())
                {
                    throw new InsufficientDiskSpaceException();
                }

                string message = "Failed to write into file " + existingFilePath;
                _logger.Info(message, e);
                throw new DownloadFileFailedException(message, e, OperationExecutionError.FileIsLocked);
            }
            catch (Exception e)
            {
                string message = "Failed to write into file " + existingFilePath;
                _logger.Info(message, e);
                throw new DownloadFileFailedException(message, e, OperationExecutionError.FileIsLocked);
            }
        }
    }
}
