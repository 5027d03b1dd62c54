/*
 * Struct carrying a parent id and luid, a subscription type and an ApiMember. Its value equality
 * and hashing cover only three of these four fields.
 */
using Common.DB.Models;
using Common.Enumerations;

namespace Sync.Persistence.DataTransferObjects;

public struct MetadataForR2LCreate
{
    public long LocalMemberParentId;
    public SubscriptionType LocalMemberSubscriptionType;
    public ApiMember ApiMember;
    /// <summary>
    /// Left out of both Equals and GetHashCode, so two values that differ only in this luid compare
    /// equal and hash alike.
    /// </summary>
    public string? LocalMemberParentLuid;

    /// <summary>
    /// ApiMember is compared with static object.Equals: two nulls are equal, otherwise ApiMember's
    /// own Equals decides.
    /// </summary>
    public bool Equals(MetadataForR2LCreate other)
    {
        return LocalMemberParentId == other.LocalMemberParentId 
               && LocalMemberSubscriptionType == other.LocalMemberSubscriptionType 
               && Equals(ApiMember, other.ApiMember);
    }

    public override bool Equals(object? obj)
    {
        return obj is MetadataForR2LCreate other && Equals(other);
    }

    /// <summary>
    /// Hashes the same three fields that Equals checks, so equal values always get equal hashes.
    /// </summary>
    public override int GetHashCode()
    {
        unchecked
        {
            var hashCode = LocalMemberParentId.GetHashCode();
            hashCode = (hashCode * 397) ^ (int) LocalMemberSubscriptionType;
            hashCode = (hashCode * 397) ^ (ApiMember != null ? ApiMember.GetHashCode() : 0);
            return hashCode;
        }
    }

    public static bool operator ==(MetadataForR2LCreate left, MetadataForR2LCreate right)
    {
        return left.Equals(right);
    }

    public static bool operator !=(MetadataForR2LCreate left, MetadataForR2LCreate right)
    {
        return !left.Equals(right);
    }
}
