/*
 * Struct pairing a LocalMember with a CloudMember. Equality and hashing cover both properties
 * through the members' own Equals and GetHashCode.
 */
using Common.DB.Models;

namespace Sync.Persistence.DataTransferObjects;

public struct MetadataForUpdatePlainMember
{
    public LocalMember UpdatedLocalMember { get; set; }
    public CloudMember UpdatedCloudMember { get; set; }

    /// <summary>
    /// Static object.Equals treats two nulls as equal and otherwise defers to each member's Equals.
    /// </summary>
    public bool Equals(MetadataForUpdatePlainMember other)
    {
        return Equals(UpdatedLocalMember, other.UpdatedLocalMember) 
               && Equals(UpdatedCloudMember, other.UpdatedCloudMember);
    }

    public override bool Equals(object? obj)
    {
        return obj is MetadataForUpdatePlainMember other && Equals(other);
    }

    /// <summary>
    /// Example: a null local member starts the hash at 0, so the result is (0 * 397) XOR the cloud
    /// member's hash, which is just the cloud hash.
    /// </summary>
    public override int GetHashCode()
    {
        unchecked
        {
            var hashCode = (UpdatedLocalMember != null ? UpdatedLocalMember.GetHashCode() : 0);
            hashCode = (hashCode * 397) ^ (UpdatedCloudMember != null ? UpdatedCloudMember.GetHashCode() : 0);
            return hashCode;
        }
    }

    public static bool operator ==(MetadataForUpdatePlainMember left, MetadataForUpdatePlainMember right)
    {
        return left.Equals(right);
    }

    public static bool operator !=(MetadataForUpdatePlainMember left, MetadataForUpdatePlainMember right)
    {
        return !left.Equals(right);
    }
}
