/*
 * Renames a plain local member and stores it. Before renaming, IsCrypt is copied from the parent
 * row, and hashes are invalidated after the name changes. Deleting metadata removes the plain
 * local and cloud records, so the member is created again from local to remote.
 */
using Common.DB.Models;
using Sync.Persistence;
using Sync.SyncEngine;

namespace Sync.SyncTemplates.Plain;

public class UpdatePlainLocalMemberStrategy : IUpdateLocalMemberStrategy
{
    readonly IMemberHashesInvalidator _memberHashesInvalidator;
    readonly ISyncDataStore _syncDataStore;

    public UpdatePlainLocalMemberStrategy(IMemberHashesInvalidator memberHashesInvalidator, ISyncDataStore syncDataStore)
    {
        _memberHashesInvalidator = memberHashesInvalidator;
        _syncDataStore = syncDataStore;
    }

    public void Rename(LocalMember member, string newName)
    {
        InheritIsCryptFromParentInCaseOfSyncDbDeletion(member);

        member.Name = newName;
        _memberHashesInvalidator.Renamed(member);
        _syncDataStore.Update(member);
    }

    public void DeleteMetadataToTriggerL2RCreation(LocalMember member)
    {
        _syncDataStore.DeletePlainLocalAndCloud(member);
    }

    void InheritIsCryptFromParentInCaseOfSyncDbDeletion(LocalMember member)
    {
        // ParentId must have a value and the parent row must exist; otherwise .Value or the
        // IsCrypt read throws.
        LocalMember? parent = _syncDataStore.FindLocalById(member.ParentId.Value);

        member.IsCrypt = parent.IsCrypt;
    }
}
