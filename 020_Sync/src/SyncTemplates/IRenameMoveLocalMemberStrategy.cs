using Sync.Synchronization.SyncEngine;
using Sync.SyncEngine;

using Common.DB.Models;

namespace Sync.SyncTemplates;

/// <summary>
/// Renames or moves a local member and updates the changeset cache, so that later lookups in the
/// cache find the new name or parent.
/// </summary>
public interface IRenameMoveLocalMemberStrategy
{
    /// <summary>
    /// Rename folder.
    /// </summary>
    /// <param name="localMember">Map to folder</param>
    /// <param name="newName">New name</param>
    /// <param name="fastChangesetCache">Changeset cache</param>
    void Rename(LocalMember localMember, string newName, IFastChangesetCache fastChangesetCache);

    /// <summary>
    /// Move folder.
    /// </summary>
    /// <param name="localMember">folder map to folder</param>
    /// <param name="newParent">mewParent folder map to newParent</param>
    /// <param name="fastChangesetCache">Changeset cache</param>
    void Move(LocalMember localMember, LocalMember newParent, IFastChangesetCache fastChangesetCache);
}
