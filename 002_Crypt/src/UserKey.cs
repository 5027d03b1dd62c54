/*
 * Wraps a native key pair for passing into the interop calls.
 */
using Crypt.Structs;

namespace Crypt;

public class UserKey
{
    public hdcrypt_key_pair Instance { get; }

    public UserKey(hdcrypt_key_pair keyPair)
    {
        Instance = keyPair;
    }
}
