/*
 * Struct carrying four related records: a local member, a cloud member, key-file metadata and
 * overflow-file metadata. Equality and hashing treat the four properties as one value, and each
 * property delegates to its own type's Equals and GetHashCode.
 */
using Common.DB.Models;

namespace Sync.Persistence.DataTransferObjects;

public struct MetadataForUpdateCryptMember
{
    public LocalMember UpdatedLocalMember { get; set; }
    public CloudMember UpdatedCloudMember { get; set; }
    public KeyFileMetadata UpdatedKeyFileMetadata { get; set; }
    public OverflowFileMetadata UpdatedOverflowMetadata { get; set; }

    /// <summary>
    /// Each property goes through static object.Equals: two nulls or the same reference are equal,
    /// otherwise the property's own Equals decides. The result is only as deep as those types make
    /// it.
    /// </summary>
    public bool Equals(MetadataForUpdateCryptMember other)
    {
        return Equals(UpdatedLocalMember, other.UpdatedLocalMember) 
               && Equals(UpdatedCloudMember, other.UpdatedCloudMember) 
               && Equals(UpdatedKeyFileMetadata, other.UpdatedKeyFileMetadata) 
               && Equals(UpdatedOverflowMetadata, other.UpdatedOverflowMetadata);
    }

    public override bool Equals(object? obj)
    {
        return obj is MetadataForUpdateCryptMember other && Equals(other);
    }

    /// <summary>
    /// Combines the four property hashes in declaration order with the 397 multiply-XOR step. A
    /// null property adds 0.
    /// </summary>
    public override int GetHashCode()
    {
        unchecked
        {
            var hashCode = (UpdatedLocalMember != null ? UpdatedLocalMember.GetHashCode() : 0);
            hashCode = (hashCode * 397) ^ (UpdatedCloudMember != null ? UpdatedCloudMember.GetHashCode() : 0);
            hashCode = (hashCode * 397) ^ (UpdatedKeyFileMetadata != null ? UpdatedKeyFileMetadata.GetHashCode() : 0);
            hashCode = (hashCode * 397) ^ (UpdatedOverflowMetadata != null ? UpdatedOverflowMetadata.GetHashCode() : 0);
            return hashCode;
        }
    }

    public static bool operator ==(MetadataForUpdateCryptMember left, MetadataForUpdateCryptMember right)
    {
        return left.Equals(right);
    }

    public static bool operator !=(MetadataForUpdateCryptMember left, MetadataForUpdateCryptMember right)
    {
        return !left.Equals(right);
    }
}
