/*
 * Contract for block-based content encryption. It gives the block sizes, converts sizes between
 * plain and encrypted form, and encrypts or decrypts one chunk using the chunk's plain offset and
 * the plain file size.
 */
namespace Crypt
{
    public interface IContentEncryptor
    {
        ulong PlainBlockByteSize { get; }
        ulong CryptBlockByteSize { get; }
        ulong CryptBlockHeaderByteSize { get; }

        long ToCryptByteSize(ulong plainByteSize);
        ulong ToPlainByteSize(ulong cryptByteSize);

        byte[] Encrypt(ContentKey contentKey, byte[] plainChunkData, long plainChunkOffset, long plainFileSize);
        byte[] Decrypt(ContentKey contentKey, byte[] cryptChunkData, long plainChunkOffset, long plainFileSize);
    }
}
