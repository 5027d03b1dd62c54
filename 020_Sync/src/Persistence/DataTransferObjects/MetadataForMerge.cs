/*
 * Struct bundling a local member's id, parent id and subscription type with an ApiMember. Value
 * equality and hashing both cover all four fields, so instances can be compared or used as keys.
 */
using Common.DB.Models;
using Common.Enumerations;

namespace Sync.Persistence.DataTransferObjects;

public struct MetadataForMerge
{
    public long LocalMemberId;
    public ApiMember ApiMember;
    public long LocalMemberParentId;
    public SubscriptionType LocalMemberSubscriptionType;

    /// <summary>
    /// ApiMember goes through the static object.Equals, which is true for two nulls or the same
    /// reference and otherwise calls ApiMember's own Equals.
    /// </summary>
    public bool Equals(MetadataForMerge other)
    {
        return LocalMemberId == other.LocalMemberId 
               && Equals(ApiMember, other.ApiMember) 
               && LocalMemberParentId == other.LocalMemberParentId 
               && LocalMemberSubscriptionType == other.LocalMemberSubscriptionType;
    }

    public override bool Equals(object? obj)
    {
        return obj is MetadataForMerge other && Equals(other);
    }

    /// <summary>
    /// Example: LocalMemberId 5 hashes to 5, and the next step gives (5 * 397) XOR the ApiMember
    /// hash, which is 1985 when ApiMember is null. The enum enters as its integer value.
    /// </summary>
    public override int GetHashCode()
    {
        unchecked
        {
            var hashCode = LocalMemberId.GetHashCode();
            hashCode = (hashCode * 397) ^ (ApiMember != null ? ApiMember.GetHashCode() : 0);
            hashCode = (hashCode * 397) ^ LocalMemberParentId.GetHashCode();
            hashCode = (hashCode * 397) ^ (int) LocalMemberSubscriptionType;
            return hashCode;
        }
    }

    public static bool operator ==(MetadataForMerge left, MetadataForMerge right)
    {
        return left.Equals(right);
    }

    public static bool operator !=(MetadataForMerge left, MetadataForMerge right)
    {
        return !left.Equals(right);
    }
}
