/*
 * Wraps and unwraps a container key with the user's key pair through the native library. Encrypt
 * turns the container key, an optional plain name and a random directory name into an encrypted
 * key blob. Decrypt reverses that, recovering both the key and the plain name. Struct values are
 * copied into locals first because ref arguments need variables, not properties.
 */
using System.Runtime.InteropServices;
using System.Text;
using static Crypt.Constants;
using Crypt.Structs;

namespace Crypt;

public class ContainerKeyEncryptor : IContainerKeyEncryptor
{
    [DllImport("hdcrypt.dll", CallingConvention = CallingConvention.Cdecl)]
    static extern int hdcrypt_enc_tl_key_to_file(
        [In] ref hdcrypt_key_pair key_pair,
        [In] ref hdcrypt_key tl_key,
        [In, MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.I1)]
        byte[] plain_name,
        [In, MarshalAs(UnmanagedType.LPStr)]
        string rand_name,
        out hdcrypt_key_file key_file
    );

    [DllImport("hdcrypt.dll", CallingConvention = CallingConvention.Cdecl)]
    public static extern int hdcrypt_dec_tl_key_from_file(
        [In] ref hdcrypt_key_pair key_pair,
        [In] ref hdcrypt_key_file key_file,
        [In, MarshalAs(UnmanagedType.LPStr)]
        string rand_name,
        ref uint name_size,
        [Out, MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.U1, SizeParamIndex = 3)]
        byte[] name,
        out hdcrypt_key tl_key
    );


    public byte[] Encrypt(UserKey userKey, ContentKey containerKey, string? plainName, string randName)
    {
        var keyPair = userKey.Instance;
        var tlKey = containerKey.Instance;

        // A null name is passed through as a null pointer. Otherwise a NUL is appended, because
        // the name is marshalled as a raw byte array rather than as a C string.
        var plainNameByte = plainName != null ? Encoding.UTF8.GetBytes(plainName + "\0") : null;

        var code = (CryptCode)hdcrypt_enc_tl_key_to_file(ref keyPair, ref tlKey, plainNameByte, randName,
            out var output);

        if (code != CryptCode.HDCRYPT_OK) throw new CryptException(code);

        return TrimBytes(output);
    }

    /// <summary>
    /// Copies only the first key.size bytes of the fixed-size data buffer, so callers get the exact
    /// blob length.
    /// </summary>
    static byte[] TrimBytes(hdcrypt_key_file key)
    {
        // Create a new byte array with the actual size
        var result = new byte[key.size];
        Array.Copy(key.data, result, key.size);
        return result;
    }

    public ContainerKeyDecryptionResult Decrypt(UserKey userKey, byte[] encryptedContainerKeyBytes, string randName)
    {
        var keyPair = userKey.Instance;
        var keyFile = new ContentKeyEncrypted(encryptedContainerKeyBytes).Instance;
        // Leaves room for a 255-byte name plus NUL. The native call may update bufferSize, but the
        // whole buffer is decoded instead and NULs are trimmed from both ends.
        var bufferSize = (uint)(HDCRYPT_MAX_NAME_LEN + 1);
        var buffer = new byte[bufferSize];

        var code = (CryptCode)hdcrypt_dec_tl_key_from_file(ref keyPair, ref keyFile, randName, ref bufferSize, buffer,
            out var output);

        if (code != CryptCode.HDCRYPT_OK) throw new CryptException(code);

        return new ContainerKeyDecryptionResult
        {
            Key = new ContentKey(output),
            Name = Encoding.UTF8.GetString(buffer).Trim('\0'),
            EncryptedKeyBytes = encryptedContainerKeyBytes
        };
    }
}
