using Common.DB.Models.BaseModels;

namespace Sync.SyncEngine;

/// <summary>
/// Rules for invalidating cached member hashes after each kind of change.
/// </summary>
public interface IHashInvalidationRules
{
    /// <summary>
    /// Invalidate the caches when a member is renamed with a member with valid cache.
    /// </summary>
    /// <param name="changedMember"></param>
    void Renamed(BaseMember changedMember);

    /// <summary>
    /// Invalidate the caches when a sibling is renamed or moved within a member with valid cache.
    /// </summary>
    /// <param name="parentOfChangedMember"></param>
    void ChildRenamedOf(BaseMember parentOfChangedMember);

    /// <summary>
    /// Invalidate the caches when a member is moved.
    /// </summary>
    /// <param name="movedMember"></param>
    void Moved(BaseMember movedMember);

    /// <summary>
    /// Invalidate when time changed for file.
    /// (folders can't have a mtime diff)
    /// </summary>
    /// <param name="changedMember"></param>
    void MtimeChanged(BaseMember changedMember);

    /// <summary>
    /// Invalidate the cache of a member, when its file content has changed.
    /// It doesn't matter whether the new file length is the same as before.
    /// </summary>
    /// <param name="parentOfChangedMember">The parent of a file member whose content has changed.</param>
    void ChildContentChangedOf(BaseMember parentOfChangedMember);

    /// <summary>
    /// Invalidate the cache of a folder member which has been modified.
    /// </summary>
    /// <param name="changedMember"></param>
    void Modified(BaseMember changedMember);

    /// <summary>
    /// Invalidate the caches of a folder where an element has arrived.
    /// </summary>
    /// <param name="parentOfNewElement">The parent folder of the arrived element.</param>
    void ChildCreatedIn(BaseMember parentOfNewElement);

    /// <summary>
    /// Invalidate the caches of a folder after an element has been deleted.
    /// </summary>
    /// <param name="parentOfDeletedElement">The parent folder of the deleted element.</param>
    void ChildDeletedFrom(BaseMember parentOfDeletedElement);

    /// <summary>
    /// Invalidate the cache  of a folder before adding new children to it.
    /// The same invalidation cases as for ChildCreatedIn also apply for this function.
    /// </summary>
    /// <param name="changedElement">The parent folder of the child</param>
    void InvalidateBeforeAddingChildren(BaseMember changedElement);

    /// <summary>
    /// Clears every hash of the member, not only those for one kind of change.
    /// </summary>
    void InvalidateAllHashes(BaseMember member);

    /// <summary>
    /// Resets only the member's Chash, so that it is computed again.
    /// </summary>
    void ResetChashToPreventSyncLoop(BaseMember changedMember);

    /// <summary>
    /// Called before a download, so the stale hashes of the local member are not used.
    /// </summary>
    void InvalidateBeforeDownload(Common.DB.Models.LocalMember localMember);
}
