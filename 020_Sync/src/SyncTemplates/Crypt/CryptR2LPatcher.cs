using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Common.Adapter;
using Common.DB.Models;
using Common.Enumerations;
using Common.Exceptions;
using Common.Logging;
using Core.Services;
using Crypt;
using Sync.Crypt;
using Sync.Services;
using Sync.Synchronization;

namespace Sync.SyncTemplates.Crypt
{
    /// <summary>
    /// Writes the decrypted content of a remote crypt file into the file at filePath. The server
    /// holds only ciphertext, whose blocks carry their own headers, so a changed file can't be
    /// patched by comparing block hashes as plain files are: its content is downloaded in whole
    /// crypt blocks and decrypted at the matching plain offsets.
    /// </summary>
    public class CryptR2LPatcher : ICryptR2LPatcher
    {
        private readonly IAccumulatingChashCalculatorFactory _accumulatingChashCalculatorFactory;
        private readonly IChunkDecryptor _chunkDecryptor;
        private readonly IChunkSizeProvider _chunkSizeProvider;
        private readonly IContentEncryptor _contentEncryptor;
        private readonly IFileStreamFactory _fileStreamFactory;
        private readonly ILogger _logger;
        private readonly ISyncDownloadService _syncDownloadService;

        public CryptR2LPatcher(ILogger logger, ISyncDownloadService syncDownloadService, IChunkDecryptor chunkDecryptor,
            IContentEncryptor contentEncryptor, IChunkSizeProvider chunkSizeProvider, IFileStreamFactory fileStreamFactory,
            IAccumulatingChashCalculatorFactory accumulatingChashCalculatorFactory)
        {
            _logger = logger;
            _syncDownloadService = syncDownloadService;
            _chunkDecryptor = chunkDecryptor;
            _contentEncryptor = contentEncryptor;
            _chunkSizeProvider = chunkSizeProvider;
            _fileStreamFactory = fileStreamFactory;
            _accumulatingChashCalculatorFactory = accumulatingChashCalculatorFactory;
        }

        /// <summary>
        /// A small file is fetched whole, and the chash of what arrived must be the remote one.
        /// </summary>
        public Task PatchLevel0Or1File(ApiMember apiMember, ContentKey fileKey, string filePath, CancellationToken ct)
        {
            return Download(apiMember, fileKey, filePath, false, ct);
        }

        /// <summary>
        /// A large file resumes after the whole blocks already in the file, but only while the remote
        /// content is still the one the stored cloud member records; otherwise it starts over.
        /// </summary>
        public Task PatchLevel2OrHigherFile(ApiMember apiMember, ContentKey fileKey, string filePath, CancellationToken ct, CloudMember cloudMember)
        {
            return Download(apiMember, fileKey, filePath, cloudMember != null && cloudMember.Chash == apiMember.Chash, ct);
        }

        private async Task Download(ApiMember apiMember, ContentKey fileKey, string filePath, bool resume, CancellationToken ct)
        {
            using IFileStream fileStream = _fileStreamFactory.NewFileStream(filePath, FileMode.OpenOrCreate, FileAccess.Write, FileShare.Read);
            long firstBlock = resume ? fileStream.Length / (long)_contentEncryptor.PlainBlockByteSize : 0;
            long cryptPosition = firstBlock * (long)_contentEncryptor.CryptBlockByteSize;
            long plainPosition = firstBlock * (long)_contentEncryptor.PlainBlockByteSize;
            // The chash covers the whole ciphertext, so it can only be checked for a full download.
            IAccumulatingChashCalculator chashCalculator = firstBlock == 0 ? _accumulatingChashCalculatorFactory.GetAccumulatingChashCalculator(apiMember.Size) : null;
            if (firstBlock > 0) _logger.Info($"Resume R2L patch of '{apiMember.Name}' at block {firstBlock}");

            fileStream.SetLength(plainPosition);
            while (cryptPosition < apiMember.Size)
            {
                ct.ThrowIfCancellationRequested();
                long chunkSize = Math.Min(_chunkSizeProvider.GetChunkSize(), apiMember.Size - cryptPosition);
                byte[] cryptChunk = await _syncDownloadService.DownloadRange(ct, apiMember.Pid, cryptPosition, chunkSize);
                byte[] plainChunk = _chunkDecryptor.DecryptChunks(fileKey, cryptChunk, cryptPosition, apiMember.Size);
                chashCalculator?.AddChunk(cryptChunk);
                fileStream.Seek(plainPosition, SeekOrigin.Begin);
                fileStream.Write(plainChunk, 0, plainChunk.Length);
                plainPosition += plainChunk.Length;
                cryptPosition += chunkSize;
            }

            if (chashCalculator != null && chashCalculator.CalculateChash() != apiMember.Chash)
            {
                _logger.Info($"Downloaded file {apiMember.Name} has another chash than cloud file with pid {apiMember.Pid}");
                throw new DownloadFileFailedException(OperationExecutionError.DownloadFileException);
            }
        }
    }
}
