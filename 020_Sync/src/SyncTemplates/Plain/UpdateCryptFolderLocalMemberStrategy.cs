/*
 * Renames a local crypt folder. With a KeyId, the decrypted parent key encrypts the new name into
 * directory, key-file and overflow names, the folder's own key is re-encrypted for the new name,
 * the member object takes the new plain and encrypted names, and the store renames it as a
 * conflict. Without a key, only the plain name is changed after invalidating hashes, and the row
 * is updated. Deleting metadata for an L2R create is not served for folders and only logs an
 * error.
 */
using Common.DB.Models;
using Common.Debugging;
using Common.Logging;
using Crypt;
using Sync.Crypt;
using Sync.Persistence;
using Sync.Persistence.DataTransferObjects;
using Sync.SyncEngine;

namespace Sync.SyncTemplates.Plain;

public class UpdateCryptFolderLocalMemberStrategy : IUpdateLocalMemberStrategy
{
    readonly IContentKeyDecryptorService _contentKeyDecryptorService;
    readonly IContentKeyEncryptor _contentKeyEncryptor;
    readonly IContentNameEncryptor _contentNameEncryptor;
    readonly ILogger _logger;
    readonly IMemberHashesInvalidator _memberHashesInvalidator;
    readonly ISyncDataStore _syncDataStore;

    public UpdateCryptFolderLocalMemberStrategy(
        IMemberHashesInvalidator memberHashesInvalidator,
        IContentKeyDecryptorService contentKeyDecryptorService,
        IContentNameEncryptor contentNameEncryptor,
        ILogger logger,
        IContentKeyEncryptor contentKeyEncryptor,
        ISyncDataStore syncDataStore

    )
    {
        _memberHashesInvalidator = memberHashesInvalidator;
        _contentKeyDecryptorService = contentKeyDecryptorService;
        _contentNameEncryptor = contentNameEncryptor;
        _logger = logger;
        _contentKeyEncryptor = contentKeyEncryptor;
        _syncDataStore = syncDataStore;
    }

    public void Rename(LocalMember member, string newName)
    {
        // A KeyId decides whether the folder needs new encrypted names and key bytes or only a
        // plain rename.
        if (member.KeyId != null)
        {
            RenameFolder(member, newName);
        }
        else
        {
            // Hashes are invalidated before the name changes and before the row is written.
            _memberHashesInvalidator.Renamed(member);
            member.Name = newName;
            _syncDataStore.Update(member);
        }
    }

    public void DeleteMetadataToTriggerL2RCreation(LocalMember member)
    {
        // Breaks into an attached debugger, then logs; nothing is deleted.
        Debugging.BreakIfIsAttached();

        _logger.Error("This method should not have been called!");
    }

    void RenameFolder(LocalMember member, string newName)
    {
        ContentKey newParentKey = _contentKeyDecryptorService.DecryptParentKeyRecursively(member);

        // DirectoryName becomes the new encrypted name; the key file and overflow values are
        // passed to the store as they are.
        IDirName? fileNames = _contentNameEncryptor.EncryptDirName(newName, newParentKey);

        var cryptMemberInApiFormat = new MetadataForRenameCryptMemberToConflict
        {
            CryptMemberId = member.Id,
            NewPlainName = newName,
            NewEncryptedName = fileNames.DirectoryName,
            NewKeyFileName = fileNames.KeyFileName,
            NewKeyFileBytes = GetNewEncryptedBytes(member, newParentKey, newName),
            NewOverflowFileName = fileNames.OverflowFileName,
            NewOverflowFileBytes = fileNames.OverflowData
        };

        // The in-memory member gets the new names before the store call, so the caller sees them
        // even though Update is not called here.
        member.Name = newName;
        member.EncryptedName = fileNames.DirectoryName;

        _syncDataStore.RenameCryptFileOrFolderToConflict(cryptMemberInApiFormat);
    }

    byte[] GetNewEncryptedBytes(LocalMember member, ContentKey newParentKey, string newNamePlain)
    {
        // The folder's own key, decrypted through its ancestors, is encrypted under the parent key
        // with the new plain name.
        ContentKey containerKey = _contentKeyDecryptorService.DecryptMemberKeyRecursively(member);

        return _contentKeyEncryptor.Encrypt(containerKey, newParentKey, newNamePlain);
    }
}
