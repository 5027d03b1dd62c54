/*
 * Read-only view over the native write-offsets struct computed by
 * ContentEncryptor.ComputePlainWriteOffsets. Encrypt reads CryptWriteSize from it and passes
 * Instance back by ref.
 */
using Crypt.Structs;

namespace Crypt;

public class WriteOffsets : IWriteOffsets
{
    public WriteOffsets(hdcrypt_offsets_write instance)
    {
        Instance = instance;
    }

    public hdcrypt_offsets_write Instance { get; }

    public ulong PlainWriteOffset => Instance.plain_write_offset;
    public uint PlainWriteSize => Instance.plain_write_size;
    public ulong CryptFileSize => Instance.crypt_file_size;
    public ulong PlainFileSize => Instance.plain_file_size;

    /// <summary>
    /// These are two crypt read ranges with their matching plain ranges. ContentEncryptor.Encrypt
    /// does not read them and supplies empty plaintext for both slots.
    /// </summary>
    public ulong CryptReadOffset0 => Instance.crypt_read_0_offset;
    public uint CryptReadSize0 => Instance.crypt_read_0_size;

    public ulong PlainReadOffset0 => Instance.plain_read_0_offset;
    public uint PlainReadSize0 => Instance.plain_read_0_size;

    public ulong CryptReadOffset1 => Instance.crypt_read_1_offset;
    public uint CryptReadSize1 => Instance.crypt_read_1_size;

    public ulong PlainReadOffset1 => Instance.plain_read_1_offset;
    public uint PlainReadSize1 => Instance.plain_read_1_size;

    public ulong CryptWriteOffset => Instance.crypt_write_offset;
    public uint CryptWriteSize => Instance.crypt_write_size;

    /// <summary>
    /// This pair sits beside CryptFileSize and PlainFileSize and gives the crypt and plain file
    /// sizes as the native write calculation reports them.
    /// </summary>
    public ulong CryptFileSizeNew => Instance.crypt_file_size_new;
    public ulong PlainFileSizeNew => Instance.plain_file_size_new;
}
