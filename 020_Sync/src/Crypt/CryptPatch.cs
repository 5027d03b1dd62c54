/*
 * Holds one patch record as a value: an offset into the plain data, the chunk sizes on the crypt
 * and plain sides, and a remote string, with equality and hashing over all four.
 */
namespace Sync.Crypt;

public struct CryptPatch
{
    public long PlainOffset { get; set; }

    public int CryptChunkSize { get; set; }

    public int PlainChunkSize { get; set; }

    public string RemoteChash { get; set; }

    public bool Equals(CryptPatch other)
    {
        return PlainOffset.Equals(other.PlainOffset) && CryptChunkSize == other.CryptChunkSize && PlainChunkSize == other.PlainChunkSize && RemoteChash == other.RemoteChash;
    }

    public override bool Equals(object obj)
    {
        return obj is CryptPatch other && Equals(other);
    }

    public override int GetHashCode()
    {
        // Folds each field in by multiplying by 397 and XOR-ing; a null RemoteChash adds 0, in
        // line with Equals treating two nulls as equal.
        return ((((PlainOffset.GetHashCode() * 397) ^ CryptChunkSize) * 397) ^ PlainChunkSize) * 397 ^ (RemoteChash != null ? RemoteChash.GetHashCode() : 0);
    }


    public static bool operator ==(CryptPatch left, CryptPatch right)
    {
        return left.Equals(right);
    }


    public static bool operator !=(CryptPatch left, CryptPatch right)
    {
        return !(left == right);
    }
}
