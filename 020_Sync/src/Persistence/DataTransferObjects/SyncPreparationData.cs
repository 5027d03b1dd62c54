/*
 * Record struct grouping three lists of local members, sorted into deletes, updates and inserts.
 * Its own Equals and GetHashCode replace the record's generated ones.
 */
using System.Collections.Generic;
using Common.DB.Models;

namespace Sync.Persistence.DataTransferObjects;

public readonly record struct SyncPreparationData(
    IList<LocalMember> LocalMembersToDelete,
    IList<LocalMember> LocalMembersToUpdate,
    IList<LocalMember> LocalMembersToInsert
)
{
    /// <summary>
    /// Lists compare through object.Equals rather than item by item. Two separate lists holding the
    /// same members are equal only if the list type itself overrides Equals.
    /// </summary>
    public bool Equals(SyncPreparationData other)
    {
        return Equals(LocalMembersToDelete, other.LocalMembersToDelete) 
               && Equals(LocalMembersToUpdate, other.LocalMembersToUpdate) 
               && Equals(LocalMembersToInsert, other.LocalMembersToInsert);
    }

    /// <summary>
    /// Unlike Equals, this calls GetHashCode on each list directly, so a null list throws
    /// NullReferenceException here.
    /// </summary>
    public override int GetHashCode()
    {
        unchecked
        {
            var hashCode = LocalMembersToDelete.GetHashCode();
            hashCode = (hashCode * 397) ^ LocalMembersToUpdate.GetHashCode();
            hashCode = (hashCode * 397) ^ LocalMembersToInsert.GetHashCode();
            return hashCode;
        }
    }
}
