/*
 * Applies a rename or move of a plain folder to its LocalMember object and tells the hash
 * invalidator what changed; neither method writes to the data store or uses the changeset cache
 * argument.
 */
using Common.DB.Models;
using Sync.SyncEngine;

namespace Sync.SyncTemplates.Plain;

public class RenameMovePlainFolderLocalMemberStrategy : IRenameMoveLocalMemberStrategy
{
    readonly IMemberHashesInvalidator _memberHashesInvalidator;

    public RenameMovePlainFolderLocalMemberStrategy(IMemberHashesInvalidator memberHashesInvalidator)
    {
        _memberHashesInvalidator = memberHashesInvalidator;
    }

    public void Rename(LocalMember localMember, string newName, IFastChangesetCache fastChangesetCache)
    {
        localMember.Name = newName;
        _memberHashesInvalidator.Renamed(localMember);
    }

    public void Move(LocalMember localMember, LocalMember newParent, IFastChangesetCache fastChangesetCache)
    {
        localMember.ParentId = newParent.Id;
        // A move is reported as a new child in the destination parent, not as a rename of the
        // moved member.
        _memberHashesInvalidator.ChildCreatedIn(newParent);
    }
}
