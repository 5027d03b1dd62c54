/*
 * Uploads the local changes of an encrypted file to an existing remote file, using the file key
 * decrypted from the local member. The encrypted size sets the level. At levels 0 and 1, the whole
 * file is read as one chunk, encrypted and uploaded at offset 0. At higher levels, the file is
 * encrypted chunk by chunk, and only chunks whose level 1 chash differs from the remote list are
 * uploaded. Each path recomputes the local member's Chash, which is then saved. Crypt errors are
 * rethrown as UploadFileFailedException.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Common.DB.Models;
using Common.Enumerations;
using Common.Exceptions;
using Common.Extensions;
using Common.Logging;
using Core.API;
using Core.Services;
using Core.Utils;
using Crypt;
using Sync.Crypt;
using Sync.Persistence;
using Sync.Services;
using Sync.SyncTemplates;
using Sync.SyncTemplates.Crypt;

namespace Sync.SyncTemplates.Crypt
{
    public class UpdateCryptFileRemotelyStrategy : IUpdateFileRemotelyStrategy
    {
        private readonly IAccumulatingChashCalculatorFactory _accumulatingChashCalculatorFactory;
        private readonly IApiService _apiService;
        private readonly IChashService _chashService;
        private readonly IContentEncryptor _contentEncryptor;
        private readonly IFileChunker _fileChunker;
        private readonly IFileKeyDecryptor _fileKeyDecryptor;
        private readonly IHashSyncService _hashSyncService;
        private readonly ILocalPathService _localPathService;
        private readonly ILogger _logger;
        private readonly ISyncDataStore _syncDataStore;
        private readonly ISyncUploadService _syncUploadService;

        public UpdateCryptFileRemotelyStrategy(
            ILogger logger,
            IContentEncryptor contentEncryptor,
            IChashService chashService,
            ILocalPathService localPathService,
            IFileChunker fileChunker,
            IFileKeyDecryptor fileKeyDecryptor,
            IAccumulatingChashCalculatorFactory accumulatingChashCalculatorFactory,
            IHashSyncService hashSyncService,
            ISyncUploadService syncUploadService,
            ISyncDataStore syncDataStore,
            IApiService apiService
        )
        {
            _logger = logger;
            _contentEncryptor = contentEncryptor;
            _chashService = chashService;
            _localPathService = localPathService;
            _fileChunker = fileChunker;
            _fileKeyDecryptor = fileKeyDecryptor;
            _accumulatingChashCalculatorFactory = accumulatingChashCalculatorFactory;
            _hashSyncService = hashSyncService;
            _syncUploadService = syncUploadService;
            _syncDataStore = syncDataStore;
            _apiService = apiService;
        }

        /// <summary>
        /// The local Size is of the plain content, and this converts it to the size the encrypted
        /// content will have.
        /// </summary>
        public long GetLocalMemberSize(LocalMember localMember)
        {
            return _contentEncryptor.ToCryptByteSize((ulong)localMember.Size);
        }

        /// <summary>
        /// Only CryptException is wrapped, with both members attached in Data. Any other exception
        /// passes through unchanged.
        /// </summary>
        public async Task PatchL2R(ApiMember apiMember, LocalMember localMember, CancellationToken cancellationToken)
        {
            _logger.Info($"L2RModify crypt file '{localMember.Name}', Luid: '{localMember.Luid}', Pid: '{localMember.Pid}'");
            try
            {
                await EncryptAndPatch(apiMember, localMember, cancellationToken);
            }
            catch (CryptException e)
            {
                var uploadFileFailedException = new UploadFileFailedException(e, OperationExecutionError.CryptError)
                {
                    Data = { ["LocalMember"] = localMember.ToFullString(), ["ApiMember"] = apiMember.ToFullString() },
                };
                throw uploadFileFailedException;
            }
        }

        /// <summary>
        /// Example: with a remote size of 1000, a new size of 800 sends a TruncateFile call, while
        /// 1200 or 1000 sends nothing.
        /// </summary>
        public async Task TruncateFile(ApiMember apiMember, long newFileSize, DateTime mtime)
        {
            // files that already have the correct size are not truncated
            if (newFileSize < apiMember.Size)
            {
                await _apiService.ExecuteWithAccessTokenAsync(new TruncateFile(apiMember.Pid, newFileSize, mtime));
            }
        }

        /// <summary>
        /// The patch methods set localMember.Chash, and Update then stores it. If patching throws,
        /// Update is not reached and the stored member keeps its old Chash.
        /// </summary>
        private async Task EncryptAndPatch(ApiMember apiMember, LocalMember localMember, CancellationToken cancellationToken)
        {
            var localPath = _localPathService.GetLocalPath(localMember);
            var fileKey = _fileKeyDecryptor.DecryptFileKey(localMember);
            var encryptedFileSize = GetLocalMemberSize(localMember);
            // The level comes from the encrypted size, because the chashes compared and computed
            // below are taken over encrypted bytes.
            var fileLevel = _hashSyncService.GetMaxBlockLevelForFileSize(encryptedFileSize);
            await PatchFileByLevel(fileLevel, apiMember, localMember, cancellationToken, localPath, fileKey, encryptedFileSize);
            _syncDataStore.Update(localMember);
        }

        private async Task PatchFileByLevel(
            int fileLevel,
            ApiMember apiMember,
            LocalMember localMember,
            CancellationToken ct,
            string fileFullPath,
            ContentKey fileKey,
            long encryptedFileSize)
        {
            // Levels 0 and 1 take the same upload path. They differ only in which chash function
            // is applied to the single encrypted chunk.
            switch (fileLevel)
            {
                case 0:
                    await PatchLevel0File(apiMember.Pid, localMember, fileFullPath, fileKey, ct);
                    break;

                case 1:
                    await PatchLevel1File(apiMember.Pid, localMember, fileFullPath, fileKey, ct);
                    break;

                default:
                    await PatchLevel2OrHigherFile(encryptedFileSize, apiMember, localMember, fileFullPath, fileKey, ct);
                    break;
            }
        }

        private async Task PatchLevel0File(string pid, LocalMember localMember, string fileFullPath, ContentKey fileKey, CancellationToken ct)
        {
            var encryptedChunk = EncryptChunk(localMember, fileFullPath, fileKey);
            await UploadChunk(pid, encryptedChunk, localMember.ModificationTime, ct);

            var newChashByteArray = _hashSyncService.GetLevel0ChashForChunk(encryptedChunk, 0);
            localMember.Chash = _hashSyncService.HashToString(newChashByteArray);
        }

        private async Task PatchLevel1File(string pid, LocalMember localMember, string fileFullPath, ContentKey fileKey, CancellationToken ct)
        {
            var encryptedChunk = EncryptChunk(localMember, fileFullPath, fileKey);
            await UploadChunk(pid, encryptedChunk, localMember.ModificationTime, ct);

            var newChashByteArray = _hashSyncService.GetLevel1ChashForChunk(encryptedChunk, 0);
            localMember.Chash = _hashSyncService.HashToString(newChashByteArray);
        }

        /// <summary>
        /// Chunk size and total size are both the file's Size, so the whole file is read into
        /// memory as one chunk. Any chunk count other than one is turned into an
        /// UploadFileFailedException.
        /// </summary>
        private byte[] EncryptChunk(LocalMember localMember, string fileFullPath, ContentKey fileKey)
        {
            var chunks = _fileChunker.GetFileChunks(fileFullPath, 0, localMember.Size, localMember.Size).ToList();

            if (chunks.Count != 1)
            {
                _logger.Warn($"Expected only one chunk to be read but got {chunks.Count}");
                throw new UploadFileFailedException(new IOException(), OperationExecutionError.UploadFileException)
                {
                    Data = { ["LocalMember"] = localMember.ToFullString() },
                };
            }

            var chunk = chunks.Single();
            // Offset 0 and the full size are passed because this chunk is the whole file, starting
            // at its first byte.
            return _contentEncryptor.Encrypt(fileKey, chunk, 0, localMember.Size);
        }

        private async Task UploadChunk(string pid, byte[] encryptedChunk, DateTime mtime, CancellationToken ct)
        {
            // The modification time is sent as a Unix timestamp along with the bytes written at
            // offset 0.
            await _syncUploadService.UploadRange(ct, pid, 0, encryptedChunk, mtime.ToUnixTimestamp());
        }

        private async Task PatchLevel2OrHigherFile(
            long totalEncryptedSize,
            ApiMember apiMember,
            LocalMember localMember,
            string fileFullPath,
            ContentKey fileKey,
            CancellationToken cancellationToken)
        {
            // The remote level 1 chashes are fetched once, before the loop, and indexed by chunk
            // number.
            var remoteHashes = await GetRemoteHashes(apiMember);
            // The plain chunk size is chosen so that each encrypted chunk is EncryptionChunkSize
            // bytes long. That keeps chunk number n lined up with remote hash n.
            var plainChunkSize = (long)_contentEncryptor.ToPlainByteSize(global::Crypt.Constants.EncryptionChunkSize);
            // Every chunk's hash is added, whether or not it is uploaded, so the final Chash
            // covers the whole file.
            var chashCalculator = _accumulatingChashCalculatorFactory.GetAccumulatingChashCalculator(totalEncryptedSize);

            var chunkCounter = 0;
            long offset = 0;
            long plainChunkOffset = 0;
            // The last chunk may be shorter than plainChunkSize, and the offsets below grow by
            // actual chunk lengths.
            var chunks = _fileChunker.GetFileChunks(fileFullPath, 0, plainChunkSize, localMember.Size);

            foreach (var plainChunk in chunks)
            {
                // plainChunkOffset is the position in the plain content and offset the position in
                // the remote encrypted content. Example: for plain chunk size P and encrypted
                // chunk size E, chunk 2 is read at plain 2P and uploaded at 2E.
                var encryptedChunk = _contentEncryptor.Encrypt(fileKey, plainChunk, plainChunkOffset, localMember.Size);
                var encryptedChunkByteChash = _hashSyncService.GetLevel1ChashForChunk(encryptedChunk, 0);
                chashCalculator.AddLevel1Hash(encryptedChunkByteChash);
                // Unchanged chunks are skipped, so only new or modified ranges go over the
                // network.
                if (HashesDiffer(remoteHashes, chunkCounter, encryptedChunkByteChash))
                {
                    await _syncUploadService.UploadRange(cancellationToken, apiMember.Pid, offset, encryptedChunk, localMember.UnixMtime());
                }
                chunkCounter++;
                offset += encryptedChunk.Length;
                plainChunkOffset += plainChunk.Length;
            }
            localMember.Chash = chashCalculator.CalculateChash();
        }

        private async Task<string[]> GetRemoteHashes(ApiMember apiMember)
        {
            var remoteHashes = await _chashService.GetAllLevel1Chashes(apiMember.Pid);
            return remoteHashes;
        }

        /// <summary>
        /// A chunk beyond the end of the remote list counts as different. Example: if the remote
        /// has 3 hashes, chunk index 3 and later are always uploaded.
        /// </summary>
        private bool HashesDiffer(string[] remoteHashes, int chunkCounter, byte[] encryptedChunkByteChash)
        {
            var localHash = _hashSyncService.HashToString(encryptedChunkByteChash);
            if (chunkCounter >= remoteHashes.Length)
            {
                return true;
            }

            var remoteHash = remoteHashes[chunkCounter];
            return remoteHash != localHash;
        }
    }
}
