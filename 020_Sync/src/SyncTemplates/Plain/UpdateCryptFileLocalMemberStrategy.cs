/*
 * Renames a local crypt file. With a KeyId, the decrypted parent key encrypts the new name into
 * file, key-file and overflow names, the member's own key is re-encrypted for the new name, and
 * the store renames the member as a conflict from these values. Without a key, only the plain name
 * is changed and stored. Deleting metadata for an L2R create removes both the local and the cloud
 * crypt record.
 */
using Common.DB.Models;
using Crypt;
using Sync.Crypt;
using Sync.Persistence;
using Sync.Persistence.DataTransferObjects;
using Sync.SyncEngine;

namespace Sync.SyncTemplates.Plain;

public class UpdateCryptFileLocalMemberStrategy : IUpdateLocalMemberStrategy
{
    readonly IContentKeyDecryptorService _contentKeyDecryptorService;
    readonly IContentKeyEncryptor _contentKeyEncryptor;
    readonly IContentNameEncryptor _contentNameEncryptor;
    readonly IMemberHashesInvalidator _memberHashesInvalidator;
    readonly ISyncDataStore _syncDataStore;

    public UpdateCryptFileLocalMemberStrategy(
        IMemberHashesInvalidator memberHashesInvalidator,
        IContentKeyDecryptorService contentKeyDecryptorService,
        IContentNameEncryptor contentNameEncryptor,
        ISyncDataStore syncDataStore,
        IContentKeyEncryptor contentKeyEncryptor
    )
    {
        _memberHashesInvalidator = memberHashesInvalidator;
        _contentKeyDecryptorService = contentKeyDecryptorService;
        _contentNameEncryptor = contentNameEncryptor;
        _syncDataStore = syncDataStore;
        _contentKeyEncryptor = contentKeyEncryptor;
    }

    public void Rename(LocalMember member, string newName)
    {
        // Only members with a KeyId get encrypted names and key bytes.
        if (member.KeyId != null)
        {
            RenameFile(member, newName);
        }
        else
        {
            // Hashes are invalidated before Name changes and before the row is written.
            _memberHashesInvalidator.Renamed(member);
            member.Name = newName;
            _syncDataStore.Update(member);
        }
    }

    public void DeleteMetadataToTriggerL2RCreation(LocalMember member)
    {
        // Removing both records is what makes the file count as new, so it is created again from
        // local to remote.
        _syncDataStore.DeleteCryptFileLocalAndCloud(member);
    }

    void RenameFile(LocalMember member, string newName)
    {
        // The parent key encrypts the new name; the member's own key is decrypted separately in
        // GetNewEncryptedBytes.
        ContentKey newParentKey = _contentKeyDecryptorService.DecryptParentKeyRecursively(member);

        // The result supplies the encrypted file name plus a key file name and overflow name and
        // data, all passed to the store unchanged.
        IFileName? fileNames = _contentNameEncryptor.EncryptFileName(newName, newParentKey);

        var cryptMemberInApiFormat = new MetadataForRenameCryptMemberToConflict
        {
            CryptMemberId = member.Id,
            NewPlainName = newName,
            NewEncryptedName = fileNames.EncryptedFileName,
            NewKeyFileName = fileNames.KeyFileName,
            NewKeyFileBytes = GetNewEncryptedBytes(member, newParentKey, newName),
            NewOverflowFileName = fileNames.OverflowFileName,
            NewOverflowFileBytes = fileNames.OverflowData
        };

        // Unlike the folder strategy, the in-memory member keeps its old Name and EncryptedName;
        // only the store receives the new values.
        _syncDataStore.RenameCryptFileOrFolderToConflict(cryptMemberInApiFormat);
    }

    byte[] GetNewEncryptedBytes(LocalMember member, ContentKey newParentKey, string newNamePlain)
    {
        // The member's key is re-encrypted under the parent key together with the new plain name,
        // giving the new key file's contents.
        ContentKey containerKey = _contentKeyDecryptorService.DecryptMemberKeyRecursively(member);

        return _contentKeyEncryptor.Encrypt(containerKey, newParentKey, newNamePlain);
    }
}
