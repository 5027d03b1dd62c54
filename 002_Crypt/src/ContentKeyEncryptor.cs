/*
 * Encrypts a content key under a parent key, together with the content's plain name, into a byte
 * blob, and decrypts such a blob back into a ContentKey. On the way out the blob is trimmed to the
 * native size. On the way in it is padded into a 559-byte hdcrypt_key_file.
 */
using System.Runtime.InteropServices;
using System.Text;
using static Crypt.Constants;
using Crypt.Structs;

namespace Crypt;

public class ContentKeyEncryptor : IContentKeyEncryptor
{
    [DllImport("hdcrypt.dll", CallingConvention = CallingConvention.Cdecl)]
    static extern int hdcrypt_enc_key_to_file(
        [In] ref hdcrypt_key encryption_key,
        [In] ref hdcrypt_key input_key,
        [In, MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.I1)]
        byte[] plain_name,
        out hdcrypt_key_file key_file
    );

    [DllImport("hdcrypt.dll", CallingConvention = CallingConvention.Cdecl)]
    public static extern int hdcrypt_dec_key_from_file(
        [In] ref hdcrypt_key decryption_key,
        [In] ref hdcrypt_key_file key_file,
        [In, MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.I1)]
        byte[] plain_name,
        out hdcrypt_key result_key
    );

    public byte[] Encrypt(
        ContentKey key, ContentKey parentKey, string contentNamePlain
    )
    {
        var contentKeyInstance = key.Instance;
        var parentKeyInstance = parentKey.Instance;
        var code = (CryptCode)hdcrypt_enc_key_to_file(
            ref parentKeyInstance, ref contentKeyInstance,
            Encoding.UTF8.GetBytes(contentNamePlain + "\0"),
            out var outputKey);

        if (code != CryptCode.HDCRYPT_OK) throw new CryptException(code);

        // Only outputKey.size bytes are meaningful, and the rest of the fixed buffer is dropped.
        var result = new byte[outputKey.size];
        Buffer.BlockCopy(outputKey.data, 0, result, 0, (int)outputKey.size);
        return result;
    }

    public ContentKey Decrypt(
        byte[] ecnryptedKeyBytes, ContentKey parentKey,
        string contentNamePlain
    )
    {
        // Mirrors the layout ContentKeyEncrypted builds: the full 559-byte array, with the real
        // blob length in size.
        var encryptedKeyControl = new hdcrypt_key_file
        {
            size = (uint)ecnryptedKeyBytes.Length,
            data = new byte[HDCRYPT_MAX_FILE_DIR_KEY_SIZE]
        };

        Buffer.BlockCopy(ecnryptedKeyBytes, 0,
            encryptedKeyControl.data, 0, ecnryptedKeyBytes.Length);

        var parentKeyInstance = parentKey.Instance;
        var code = (CryptCode)hdcrypt_dec_key_from_file(
            ref parentKeyInstance, ref encryptedKeyControl,
            Encoding.UTF8.GetBytes(contentNamePlain + "\0"),
            out var outputKey);

        if (code != CryptCode.HDCRYPT_OK) throw new CryptException(code);

        return new ContentKey(outputKey);
    }
}
