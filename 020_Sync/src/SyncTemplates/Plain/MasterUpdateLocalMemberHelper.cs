/*
 * Builds updated local records for a crypt folder whose parent key changes. GetUpdatedKeyMember
 * loads the folder's key member, re-encrypts the folder's member key under the new parent key and
 * gives it the new key file name. GetUpdatedOverflowMember creates a fresh overflow child only
 * when an overflow file name is given. Neither method saves anything to the store.
 * GetUpdatedKeyMember changes and returns the instance it loaded.
 */
using System;
using Common.DB.Models;
using Crypt;
using Sync.Crypt;
using Sync.Persistence;

namespace Sync.SyncTemplates.Plain;

public class MasterUpdateLocalMemberHelper : IMasterUpdateLocalMemberHelper
{
    private readonly IContentKeyEncryptor _contentKeyEncryptor;
    private readonly IMasterContentKeyDecryptorService _masterContentKeyDecryptorService;
    private readonly ISyncDataStore _syncDataStore;

    public MasterUpdateLocalMemberHelper(IMasterContentKeyDecryptorService masterContentKeyDecryptorService, IContentKeyEncryptor contentKeyEncryptor, ISyncDataStore syncDataStore)
    {
        _masterContentKeyDecryptorService = masterContentKeyDecryptorService;
        _contentKeyEncryptor = contentKeyEncryptor;
        _syncDataStore = syncDataStore;
    }

    public LocalMember GetUpdatedKeyMember(LocalMember folder, ContentKey newParentKey, string newKeyFileName, string newNamePlain)
    {
        // The folder must have a KeyId, because a null would throw on the cast to long.
        var keyMember = _syncDataStore.FindLocalById((long)folder.KeyId!);

        // The new bytes come from the folder's current key chain, so the folder's own state must
        // still reflect the old parent key when this runs.
        keyMember.EncryptedBytes = GetNewEncryptedBytes(folder, newParentKey, newNamePlain);
        keyMember.Name = newKeyFileName;
        keyMember.EncryptedName = newKeyFileName;

        return keyMember;
    }

    public LocalMember GetUpdatedOverflowMember(LocalMember folder, string newOverflowFileName, byte[] newOverflowData)
    {
        // A null or empty overflow name means no overflow member, and the caller gets null.
        if (!RequiresOverflow(newOverflowFileName))
        {
            return null;
        }

        // The new member gets a fresh GUID, the same text as plain and encrypted name, and the
        // folder as parent. Its Id is left unset until it is stored.
        return new LocalMember
               {
                   FileGuid = Guid.NewGuid().ToString(),
                   EncryptedName = newOverflowFileName,
                   EncryptedBytes = newOverflowData,
                   Name = newOverflowFileName,
                   IsCrypt = true,
                   ParentId = folder.Id,
                   IsFolder = false
               };
    }

    private byte[] GetNewEncryptedBytes(LocalMember folder, ContentKey newParentKey, string newNamePlain)
    {
        // The member key is decrypted from the folder, then encrypted with the new parent key and
        // the plain name.
        var decryptedMemberKey = _masterContentKeyDecryptorService.DecryptMemberKeyRecursively(folder);
        return _contentKeyEncryptor.Encrypt(decryptedMemberKey, newParentKey, newNamePlain);
    }

    private static bool RequiresOverflow(string overflowFileName)
    {
        return !string.IsNullOrEmpty(overflowFileName);
    }
}
