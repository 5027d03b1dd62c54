/*
 * Declares turning encrypted chunk bytes into plain bytes from a file key, chunk offset and file
 * size.
 */
using Crypt;

namespace Sync.Crypt;

public interface IChunkDecryptor
{
    byte[] DecryptChunks(ContentKey fileKey, byte[] encryptedChunk, long cryptChunkOffset, long cryptFileSize);
}
