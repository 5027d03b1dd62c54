/*
 * Wraps a native key struct so it can be passed around and serialised via DataContract. Equality
 * and hashing both defer to the wrapped struct, so the two agree.
 */
using System.Runtime.Serialization;
using Crypt.Structs;

namespace Crypt;

[DataContract]
public class ContentKey
{
    [DataMember]
    public hdcrypt_key Instance { get; set; }

    public ContentKey(hdcrypt_key key)
    {
        Instance = key;
    }

    public bool Equals(ContentKey other)
    {
        return Instance.Equals(other.Instance);
    }

    public override int GetHashCode()
    {
        return Instance.GetHashCode();
    }
}
