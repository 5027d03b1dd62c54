/*
 * Struct pairing two groups of fields, one for a local member and one for a cloud member. Equality
 * compares all eleven fields, and hashing folds in the same eleven in declaration order. Any field
 * added to the struct must be added to both Equals and GetHashCode, or values that hash alike
 * could compare unequal.
 */
using Common.Enumerations;

namespace Sync.Persistence.DataTransferObjects;

public struct MetadataForR2LMove
{
    /// <summary>
    /// Local group: id, name, nhash, numeric parent id, subscription type and mhash.
    /// </summary>
    public long UpdatedLocalMemberId;
    public string? UpdatedLocalMemberName;
    public string? UpdatedLocalMemberNhash;
    public long UpdatedLocalMemberParentId;
    public SubscriptionType UpdatedLocalMemberSubscriptionType;
    public string? UpdatedLocalMemberMhash;

    /// <summary>
    /// Cloud group: the same shape, except that the parent is named by a string pid instead of a
    /// numeric id and there is no subscription type.
    /// </summary>
    public long UpdatedCloudMemberId;
    public string? UpdatedCloudMemberName;
    public string? UpdatedCloudMemberNhash;
    public string? UpdatedCloudMemberParentPid;
    public string? UpdatedCloudMemberMhash;

    /// <summary>
    /// String fields compare by content, and a null equals only another null.
    /// </summary>
    public bool Equals(MetadataForR2LMove other)
    {
        return UpdatedLocalMemberId == other.UpdatedLocalMemberId 
               && UpdatedLocalMemberName == other.UpdatedLocalMemberName 
               && UpdatedLocalMemberNhash == other.UpdatedLocalMemberNhash 
               && UpdatedLocalMemberParentId == other.UpdatedLocalMemberParentId 
               && UpdatedLocalMemberSubscriptionType == other.UpdatedLocalMemberSubscriptionType 
               && UpdatedLocalMemberMhash == other.UpdatedLocalMemberMhash 
               && UpdatedCloudMemberId == other.UpdatedCloudMemberId 
               && UpdatedCloudMemberName == other.UpdatedCloudMemberName 
               && UpdatedCloudMemberNhash == other.UpdatedCloudMemberNhash 
               && UpdatedCloudMemberParentPid == other.UpdatedCloudMemberParentPid 
               && UpdatedCloudMemberMhash == other.UpdatedCloudMemberMhash;
    }

    public override bool Equals(object? obj)
    {
        return obj is MetadataForR2LMove other && Equals(other);
    }

    /// <summary>
    /// Example: UpdatedLocalMemberId 5 gives a long hash of 5. With a null name, the next step is
    /// (5 * 397) XOR 0, which is 1985. Each following field is mixed in the same way, and unchecked
    /// lets the products wrap.
    /// </summary>
    public override int GetHashCode()
    {
        unchecked
        {
            var hashCode = UpdatedLocalMemberId.GetHashCode();
            hashCode = (hashCode * 397) ^ (UpdatedLocalMemberName != null ? UpdatedLocalMemberName.GetHashCode() : 0);
            hashCode = (hashCode * 397) ^ (UpdatedLocalMemberNhash != null ? UpdatedLocalMemberNhash.GetHashCode() : 0);
            hashCode = (hashCode * 397) ^ UpdatedLocalMemberParentId.GetHashCode();
            hashCode = (hashCode * 397) ^ (int) UpdatedLocalMemberSubscriptionType;
            hashCode = (hashCode * 397) ^ (UpdatedLocalMemberMhash != null ? UpdatedLocalMemberMhash.GetHashCode() : 0);
            hashCode = (hashCode * 397) ^ UpdatedCloudMemberId.GetHashCode();
            hashCode = (hashCode * 397) ^ (UpdatedCloudMemberName != null ? UpdatedCloudMemberName.GetHashCode() : 0);
            hashCode = (hashCode * 397) ^ (UpdatedCloudMemberNhash != null ? UpdatedCloudMemberNhash.GetHashCode() : 0);
            hashCode = (hashCode * 397) ^ (UpdatedCloudMemberParentPid != null ? UpdatedCloudMemberParentPid.GetHashCode() : 0);
            hashCode = (hashCode * 397) ^ (UpdatedCloudMemberMhash != null ? UpdatedCloudMemberMhash.GetHashCode() : 0);
            return hashCode;
        }
    }

    public static bool operator ==(MetadataForR2LMove left, MetadataForR2LMove right)
    {
        return left.Equals(right);
    }

    public static bool operator !=(MetadataForR2LMove left, MetadataForR2LMove right)
    {
        return !left.Equals(right);
    }
}
