/*
 * Read-only view over the native read-offsets struct. ContentEncryptor.Decrypt uses PlainSize and
 * CryptReadSize to size its buffers and passes Instance back to the native decrypt call.
 */
using Crypt.Structs;

namespace Crypt;

public class ReadOffsets : IReadOffsets
{
    public ReadOffsets(hdcrypt_offsets_read instance)
    {
        Instance = instance;
    }

    public hdcrypt_offsets_read Instance { get; }

    public ulong PlainOffset => Instance.plain_offset;
    public uint PlainSize => Instance.plain_size;
    public ulong CryptFileSize => Instance.crypt_file_size;
    public ulong PlainFileSize => Instance.plain_file_size;
    public ulong PlainBaOffset => Instance.plain_ba_offset;
    public uint PlainBaSize => Instance.plain_ba_size;
    public ulong CryptReadOffset => Instance.crypt_read_offset;
    public uint CryptReadSize => Instance.crypt_read_size;
}
