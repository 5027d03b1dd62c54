/*
 * Updates a plain file's local record in memory for a rename or move, without saving it. Rename
 * changes only the name. Move reparents the file and tells the hash invalidator that the new
 * parent gained a child.
 */
using Common.DB.Models;
using Sync.SyncEngine;

namespace Sync.SyncTemplates.Plain;

public class RenameMovePlainFileLocalMemberStrategy : IRenameMoveLocalMemberStrategy
{
    private readonly IMemberHashesInvalidator _memberHashesInvalidator;

    public RenameMovePlainFileLocalMemberStrategy(IMemberHashesInvalidator memberHashesInvalidator)
    {
        _memberHashesInvalidator = memberHashesInvalidator;
    }
    public void Rename(LocalMember localMember, string newName, IFastChangesetCache fastChangesetCache)
    {
        localMember.Name = newName;
    }

    public void Move(LocalMember localMember, LocalMember newParent, IFastChangesetCache fastChangesetCache)
    {
        localMember.ParentId = newParent.Id;
        // Only the new parent is reported to the invalidator.
        _memberHashesInvalidator.ChildCreatedIn(newParent);
    }
}
