/*
 * Finds which encrypted chunks of a local file differ from the server's copy. It fetches the
 * remote level-1 hashes for the member. Then, for each remote chunk index, it encrypts the
 * matching local plain chunk with the content key, hashes it, and yields a patch where the hashes
 * differ. Chunks are read one after another from the stream's current position, so the stream must
 * start at chunk 0 and stay open while the result is enumerated.
 */
using Common.DB.Models;
using Common.DB.Models.BaseModels;
using Common.Adapter;
using Crypt;
using System.Collections.Generic;
using System.Threading.Tasks;
using System;
using Core.Services;
using Sync.Services;

namespace Sync.Crypt
{
    public class L2RCryptContentComparer : IL2RCryptContentComparer
    {
        private readonly IChashService _chashService;
        private readonly IContentEncryptor _contentEncryptor;
        private readonly ICryptPatchCreator _cryptPatchCreator;
        private readonly int _defaultPlainChunkSize;
        private readonly IHashSyncService _hashSyncService;


        public L2RCryptContentComparer(IChashService chashService, IContentEncryptor contentEncryptor,
            IHashSyncService hashSyncService, ICryptPatchCreator cryptPatchCreator)
        {
            _chashService = chashService;
            _contentEncryptor = contentEncryptor;
            _hashSyncService = hashSyncService;
            // Number of plain bytes that fill one encrypted chunk; local plain offsets are
            // multiples of it.
            _defaultPlainChunkSize = (int)_contentEncryptor.ToPlainByteSize(global::Crypt.Constants.EncryptionChunkSize);
            _cryptPatchCreator = cryptPatchCreator;
        }

        public async Task<IEnumerable<CryptPatch>> GetPatchesOfChangedChunks(ApiMember apiMember, IStream localFile, ContentKey key)
        {
            var remoteHashes = await _chashService.GetAllLevel1Chashes(apiMember.Pid);
            // The result is lazy: no local chunk is read or hashed until the caller enumerates it.
            return CompareChunks(remoteHashes, localFile, key, apiMember);
        }

        private IEnumerable<CryptPatch> CompareChunks(string[] remoteHashes, IStream localFile, ContentKey key, ApiMember apiMember)
        {
            // Only as many chunks as the server reports are compared, so local bytes past the last
            // remote chunk yield no patch.
            var chunkCount = remoteHashes.Length;
            var chunkIndex = 0;
            while (chunkIndex < chunkCount)
            {
                // The long cast keeps the product from overflowing int. For example, with a plain
                // chunk size of 1000, chunk 3 starts at plain offset 3000.
                var plainOffset = chunkIndex * (long)_defaultPlainChunkSize;
                var localL1Hash = CalculateL1HashForChunk(localFile, key, plainOffset);
                var remoteL1Hash = remoteHashes[chunkIndex];
                if (remoteL1Hash != localL1Hash)
                    yield return _cryptPatchCreator.CreateCryptPatch(apiMember, plainOffset, chunkIndex, remoteL1Hash);
                chunkIndex++;
            }
        }

        private string CalculateL1HashForChunk(IStream localFile, ContentKey key, long plainOffset)
        {
            // A local file shorter than the offset yields a null hash, which counts as changed
            // against any non-null remote hash.
            if (localFile.Length < plainOffset)
                return null;
            var localCryptChunk = GetLocalCryptChunk(localFile, key, plainOffset);
            var localHash = _hashSyncService.GetLevel1ChashForChunk(localCryptChunk, 0);
            return _hashSyncService.HashToString(localHash);
        }

        private byte[] GetLocalCryptChunk(IStream localFile, ContentKey key, long plainOffset)
        {
            var plainChunkSize = GetActualChunkSize(plainOffset, localFile.Length);
            var plainChunk = ReadPlainChunkFromCurrentPosition(localFile, plainChunkSize);
            return _contentEncryptor.Encrypt(key, plainChunk, plainOffset, localFile.Length);
        }

        private static byte[] ReadPlainChunkFromCurrentPosition(IStream localFile, int plainChunkSize)
        {
            var buffer = new byte[plainChunkSize];
            localFile.Read(buffer, 0, plainChunkSize);
            return buffer;
        }

        /// <summary>
        /// Example: a 2500-byte file with 1000-byte chunks gives sizes of 1000, 1000, then 500 for
        /// the chunk at offset 2000.
        /// </summary>
        private int GetActualChunkSize(long plainOffset, long totalPlainSize)
        {
            return (int)Math.Min(totalPlainSize - plainOffset, _defaultPlainChunkSize);
        }
    }
}
