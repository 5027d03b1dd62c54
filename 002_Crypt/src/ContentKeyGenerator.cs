/*
 * Creates a new ContentKey from the native key generator, turning any non-OK return code into a
 * CryptException.
 */
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using static Crypt.Constants;
using Crypt.Structs;

namespace Crypt;

public class ContentKeyGenerator : IContentKeyGenerator
{
    [DllImport("hdcrypt.dll", CallingConvention = CallingConvention.Cdecl)]
    static extern int hdcrypt_generate_key(
        out hdcrypt_key key
    );

    public ContentKey Generate()
    {
        var code = (CryptCode)hdcrypt_generate_key(out var key);
        if (code != CryptCode.HDCRYPT_OK) throw new CryptException(code);
        return new ContentKey(key);
    }
}
