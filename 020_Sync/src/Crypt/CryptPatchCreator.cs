/*
 * Describes one chunk of an encrypted file as a patch: its plain offset, its encrypted and plain
 * sizes, and the remote hash passed in. A chunk is MaxCryptChunkSize encrypted bytes unless less
 * of the file remains.
 */
using Common.DB.Models;
using Crypt;

namespace Sync.Crypt
{
    public class CryptPatchCreator : ICryptPatchCreator
    {
        private const int MaxCryptChunkSize = 1048576;
        private readonly IContentEncryptor _contentEncryptor;
        private readonly int _defaultPlainChunkSize;

        public CryptPatchCreator(IContentEncryptor contentEncryptor)
        {
            _contentEncryptor = contentEncryptor;
            // Plain size of a full chunk, computed once and reused for every chunk that is not cut
            // short.
            _defaultPlainChunkSize = (int)_contentEncryptor.ToPlainByteSize(MaxCryptChunkSize);
        }

        public CryptPatch CreateCryptPatch(ApiMember apiMember, long plainOffset, int chunkIndex, string remoteChash)
        {
            var cryptChunkSize = MaxCryptChunkSize;
            var plainChunkSize = _defaultPlainChunkSize;
            // Cast to long before multiplying so that indexes from 2048 up don't overflow int.
            // Example: Size 2,500,000 with index 2 gives offset 2,097,152 and remainder 402,848,
            // which becomes the crypt chunk size.
            long chunkOffsetInFile = (long)chunkIndex * MaxCryptChunkSize;
            var moduloCryptChunk = apiMember.Size - chunkOffsetInFile;
            if ((long)cryptChunkSize > moduloCryptChunk)
            {
                cryptChunkSize = (int)moduloCryptChunk;
                var decryptedSize = (ulong)moduloCryptChunk;
                plainChunkSize = (int)_contentEncryptor.ToPlainByteSize(decryptedSize);
            }

            return new CryptPatch
            {
                PlainOffset = plainOffset, 
                CryptChunkSize = cryptChunkSize,
                PlainChunkSize = plainChunkSize,
                RemoteChash = remoteChash
            };
        }
    }
}
