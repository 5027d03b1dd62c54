using Common.DB.Models;
using Crypt;
using Sync.Crypt;
using Sync.Persistence;
using Sync.SyncEngine;

namespace Sync.SyncTemplates.Plain;

/// <summary>
/// Renames a crypt file in the main store only: its encrypted name, key file and overflow file
/// (both beside it) are derived anew from the new plain name and the parent key, and saved together.
/// A file without a key is only renamed.
/// </summary>
public class MasterUpdateCryptFileLocalMemberStrategy(IMasterContentKeyDecryptorService masterContentKeyDecryptorService,
    IContentNameEncryptor contentNameEncryptor, IMasterUpdateLocalMemberHelper masterUpdateLocalMemberHelper,
    IMemberHashesInvalidator memberHashesInvalidator, ISyncDataStore syncDataStore) : IMasterUpdateLocalMemberStrategy
{
    public void Rename(LocalMember folder, string newName)
    {
        if (folder.KeyId == null)
        {
            memberHashesInvalidator.Renamed(folder);
            folder.Name = newName;
            syncDataStore.Update(folder);
            return;
        }

        ContentKey parentKey = masterContentKeyDecryptorService.DecryptParentKeyRecursively(folder);
        IFileName names = contentNameEncryptor.EncryptFileName(newName, parentKey);
        // The key is re-encrypted while the old name still decrypts it.
        LocalMember key = masterUpdateLocalMemberHelper.GetUpdatedKeyMember(folder, parentKey, names.KeyFileName, newName);
        LocalMember overflow = masterUpdateLocalMemberHelper.GetUpdatedOverflowMember(folder, names.OverflowFileName, names.OverflowData);
        if (overflow != null)
        {
            // A file's overflow file sits beside it, and an existing one is overwritten in place.
            overflow.ParentId = folder.ParentId;
            if (folder.OverflowId != null) overflow.Id = folder.OverflowId.Value;
        }

        folder.Name = newName;
        folder.EncryptedName = names.EncryptedFileName;
        memberHashesInvalidator.Renamed(folder);
        syncDataStore.Update(folder, key, overflow);
    }
}
