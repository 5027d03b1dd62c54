using System.Runtime.InteropServices;
using Crypt.Structs;

namespace Crypt;

/// <summary>
/// Creates a new UserKey from the native key-pair generator, and any return code other than
/// HDCRYPT_OK becomes a CryptException.
/// </summary>
public class UserKeyGenerator : IUserKeyGenerator
{
    [DllImport("hdcrypt.dll", CallingConvention = CallingConvention.Cdecl)]
    static extern int hdcrypt_generate_key_pair(
        out hdcrypt_key_pair key_pair
    );

    public UserKey Generate()
    {
        var code = (CryptCode)hdcrypt_generate_key_pair(out var keyPair);
        if (code != CryptCode.HDCRYPT_OK) throw new CryptException(code);
        return new UserKey(keyPair);
    }
}
