/*
 * Renames a plain folder record and saves it. The folder takes the crypt flag of its current
 * parent, its hashes are invalidated for the rename, and then it is updated in the store.
 */
using Common.DB.Models;
using Sync.Persistence;
using Sync.SyncEngine;

namespace Sync.SyncTemplates.Plain;

public class MasterUpdatePlainLocalMemberStrategy(IMemberHashesInvalidator memberHashesInvalidator, ISyncDataStore syncDataStore) : IMasterUpdateLocalMemberStrategy
{
    public void Rename(LocalMember folder, string newName)
    {
        var parent = syncDataStore.GetParentOf(folder);
        // The crypt flag is copied from the parent, not kept, so a renamed folder follows its
        // parent's type.
        folder.IsCrypt = parent.IsCrypt;
        folder.Name = newName;
        memberHashesInvalidator.Renamed(folder);
        syncDataStore.Update(folder);
    }
}
