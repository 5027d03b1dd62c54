/*
 * Decrypts a byte range of an encrypted file part by part, each part at most MaxChunkSize bytes,
 * and joins the plain results in order. Each part's plain offset comes from converting its crypt
 * offset within the whole file to a plain size.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common.Services;
using Crypt;

namespace Sync.Crypt
{
    public class ChunkDecryptor : IChunkDecryptor
    {
        private const int MaxChunkSize = 1048576;
        private readonly IContentEncryptor _contentEncryptor;

        public ChunkDecryptor(IContentEncryptor contentEncryptor)
        {
            _contentEncryptor = contentEncryptor;
        }

        public byte[] DecryptChunks(ContentKey fileKey, byte[] encryptedChunk, long cryptChunkOffset, long cryptFileSize)
        {
            IEnumerable<byte> fileBytes = Array.Empty<byte>();

            long plainFileSize = (long)_contentEncryptor.ToPlainByteSize((ulong)cryptFileSize);

            // Empty input skips the loop and returns an empty array; 2,500,000 bytes yields parts
            // starting at 0, 1048576 and 2097152, the last one 402,848 bytes long.
            for (int i = 0; i < encryptedChunk.Length; i += MaxChunkSize)
            {
                byte[] encryptedChunkPart = encryptedChunk.Skip(i).Take(MaxChunkSize).ToArray();

                long plainOffset = (long)_contentEncryptor.ToPlainByteSize((ulong)cryptChunkOffset + (ulong)i);

                byte[] decryptedChunk =
                    _contentEncryptor.Decrypt(fileKey, encryptedChunkPart, plainOffset, plainFileSize).ToArray();

                fileBytes = fileBytes.Concat(decryptedChunk);
            }

            return fileBytes.ToArray();
        }
    }
}
