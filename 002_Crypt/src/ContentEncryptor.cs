/*
 * Encrypts and decrypts file content chunk by chunk through the native library. Size conversions
 * and offset calculations come from native helpers. Encrypt asks for write offsets for the chunk's
 * position and the file size, then encrypts into a buffer of the reported crypt size. Decrypt
 * first converts the chunk's crypt length to a plain length, asks for read offsets and decrypts
 * into a buffer of the reported plain size. Every native result other than HDCRYPT_OK is turned
 * into a CryptException.
 */
using System.Runtime.InteropServices;
using static Crypt.Constants;
using Crypt.Structs;

namespace Crypt;

public class ContentEncryptor : IContentEncryptor
{
    /// <summary>
    /// These values satisfy 4064 + 32 = 4096, so a crypt block is a plain block plus its header
    /// bytes.
    /// </summary>
    public ulong PlainBlockByteSize { get; } = 4064;
    public ulong CryptBlockByteSize { get; } = 4096;
    public ulong CryptBlockHeaderByteSize { get; } = 32;

    [DllImport("hdcrypt.dll", CallingConvention = CallingConvention.Cdecl)]
    static extern int hdcrypt_fsize_plain_to_crypt(
        ulong plain_size,
        out ulong crypt_size
    );

    [DllImport("hdcrypt.dll", CallingConvention = CallingConvention.Cdecl)]
    static extern int hdcrypt_fsize_crypt_to_plain(
        ulong crypt_size,
        out ulong plain_size
    );

    [DllImport("hdcrypt.dll", CallingConvention = CallingConvention.Cdecl)]
    static extern int hdcrypt_offsets_plain_write(
        [In] ulong plain_write_offset,
        [In] uint plain_write_size,
        [In] ulong plain_file_size,
        out hdcrypt_offsets_write offsets
    );

    [DllImport("hdcrypt.dll", CallingConvention = CallingConvention.Cdecl)]
    static extern int hdcrypt_offsets_plain_read(
        [In] ulong plain_offset,
        [In] uint plain_size,
        [In] ulong plain_file_size,
        out hdcrypt_offsets_read offsets
    );

    [DllImport("hdcrypt.dll", CallingConvention = CallingConvention.Cdecl)]
    static extern int hdcrypt_enc_plain_write(
        [In] ref hdcrypt_key encryption_key,
        [In] uint plain_size,
        [In] byte[] plain_data,
        [In] uint plain_read_0_size,
        [In] byte[]? plain_read_0_data,
        [In] uint plain_read_1_size,
        [In] byte[]? plain_read_1_data,
        [In] ref hdcrypt_offsets_write offsets,
        [In] uint crypt_write_size,
        [Out] byte[] crypt_write_data
    );

    [DllImport("hdcrypt.dll", CallingConvention = CallingConvention.Cdecl)]
    public static extern int hdcrypt_dec_read(
        [In] ref hdcrypt_key decryption_key,
        [In] uint crypt_size,
        [In] byte[] crypt_data,
        [In] ref hdcrypt_offsets_read offsets,
        [In] uint plain_size,
        [Out] byte[] plain_data
    );

    /// <summary>
    /// Converts a plain file size to its encrypted size with the native helper, and returns the
    /// unsigned result cast to long.
    /// </summary>
    public long ToCryptByteSize(ulong plainByteSize)
    {
        var code = (CryptCode)hdcrypt_fsize_plain_to_crypt(plainByteSize, out var plainSizeCrypt);

        if (code != CryptCode.HDCRYPT_OK) throw new CryptException(code);

        return (long)plainSizeCrypt;
    }

    public ulong ToPlainByteSize(ulong cryptByteSize)
    {
        var code = (CryptCode)hdcrypt_fsize_crypt_to_plain(cryptByteSize, out var plainByteSize);

        if (code != CryptCode.HDCRYPT_OK) throw new CryptException(code);

        return plainByteSize;
    }


    /// <summary>
    /// Returns a WriteOffsets view over the native struct. Encrypt reads its CryptWriteSize to size
    /// the output and passes the struct back by ref.
    /// </summary>
    public IWriteOffsets ComputePlainWriteOffsets(ulong plainWriteOffset, uint plainWriteSize, ulong plainFileSize)
    {
        var code = (CryptCode)hdcrypt_offsets_plain_write(plainWriteOffset, plainWriteSize, plainFileSize,
            out var outputOffsetsWrite);

        if (code != CryptCode.HDCRYPT_OK) throw new CryptException(code);

        return new WriteOffsets(outputOffsetsWrite);
    }


    public IReadOffsets ComputePlainReadOffsets(ulong plainOffset, uint plainSize, ulong plainFileSize)
    {
        var code = (CryptCode)hdcrypt_offsets_plain_read(plainOffset, plainSize, plainFileSize,
            out var outputOffsets);

        if (code != CryptCode.HDCRYPT_OK) throw new CryptException(code);

        return new ReadOffsets(outputOffsets);
    }


    public byte[] Encrypt(ContentKey contentKey, byte[] plainChunkData, long plainChunkOffset, long plainFileSize)
    {
        var offsets = ComputePlainWriteOffsets((ulong)plainChunkOffset, (uint)plainChunkData.Length,
            (ulong)plainFileSize);
        var cryptChunkData = new byte[offsets.CryptWriteSize];
        var offsetsInstance = offsets.Instance;
        var contentKeyInstance = contentKey.Instance;
        // Both read slots are sent as size 0 and null, so no previously read plaintext is supplied
        // to the native call. The output is exactly CryptWriteSize bytes.
        var code = (CryptCode)hdcrypt_enc_plain_write(ref contentKeyInstance, (uint)plainChunkData.Length,
            plainChunkData, 0, null, 0, null,
            ref offsetsInstance, offsets.CryptWriteSize, cryptChunkData);
        if (code != CryptCode.HDCRYPT_OK) throw new CryptException(code);
        return cryptChunkData;
    }

    public byte[] Decrypt(ContentKey contentKey, byte[] cryptChunkData, long plainChunkOffset, long plainFileSize)
    {
        // The plain length is derived from the crypt chunk's own length rather than passed in by
        // the caller.
        var plainChunkSize = ToPlainByteSize((ulong)cryptChunkData.Length);
        var offsets = ComputePlainReadOffsets((ulong)plainChunkOffset, (uint)plainChunkSize, (ulong)plainFileSize);
        var plainChunkData = new byte[offsets.PlainSize];
        var contentKeyInstance = contentKey.Instance;
        var offsetsInstance = offsets.Instance;
        // Only CryptReadSize bytes of the chunk are handed over, and the result buffer holds
        // exactly the PlainSize bytes reported by the read offsets.
        var code = (CryptCode)hdcrypt_dec_read(ref contentKeyInstance, offsets.CryptReadSize, cryptChunkData,
            ref offsetsInstance, offsets.PlainSize, plainChunkData);
        if (code != CryptCode.HDCRYPT_OK) throw new CryptException(code);
        return plainChunkData;
    }
}
