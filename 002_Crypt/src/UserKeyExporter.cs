/*
 * Exports a user key pair, together with a password, into a byte array through the native library.
 */
using System.Runtime.InteropServices;
using static Crypt.Constants;
using Crypt.Structs;

namespace Crypt;

public class UserKeyExporter : IUserKeyExporter
{
    [DllImport("hdcrypt.dll", CallingConvention = CallingConvention.Cdecl)]
    static extern int hdcrypt_export_key_pair(
        [In] ref hdcrypt_key_pair key_pair,
        [In, MarshalAs(UnmanagedType.LPStr)] string password,
        ref uint buf_size,
        [Out, MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.U1, SizeParamIndex = 2)]
        byte[] buf
    );

    public byte[] Export(UserKey userKey, string password)
    {
        // Starts at 66, the largest export size. bufferSize is passed by ref, and its value after
        // the call decides how many bytes TrimBytes keeps; for example, 66 in and 40 out returns a
        // 40-byte array.
        var bufferSize = (uint)HDCRYPT_MAX_EXPORTED_KEY_SIZE;
        var buffer = new byte[HDCRYPT_MAX_EXPORTED_KEY_SIZE];
        var userKeyInstance = userKey.Instance;

        var code = (CryptCode)hdcrypt_export_key_pair(
            ref userKeyInstance,
            password,
            ref bufferSize,
            buffer
        );

        if (code != CryptCode.HDCRYPT_OK) throw new CryptException(code);

        return TrimBytes(buffer, bufferSize);
    }

    static byte[] TrimBytes(byte[] keyBytes, uint actualKeySize)
    {
        var result = new byte[actualKeySize];
        Array.Copy(keyBytes, result, actualKeySize);
        return result;
    }
}
