/*
 * Rewrites the key-file and overflow-file entries that go with an encrypted member when it is
 * renamed or moved, working only through the changeset cache. For the key entry, the member's
 * content key is recovered, encrypted again under the new parent key and new plain name, and the
 * entry is renamed and marked for update. For overflow, any existing overflow entry is marked for
 * deletion. A fresh entry is inserted only when the new names carry an overflow file name, and the
 * member's OverflowId is pointed at it or cleared. The file overloads also reparent these entries,
 * while the folder key overload leaves the key entry's parent unchanged.
 */
using System;
using Common.DB.Models;
using Common.Enumerations;
using Core.Models;
using Crypt;
using Sync.Crypt;
using Sync.SyncEngine;

namespace Sync.SyncTemplates.Crypt;

public class RenameMoveCryptLocalMemberHelper : IRenameMoveCryptLocalMemberHelper
{
    private readonly IContentKeyEncryptor _contentKeyEncryptor;
    private readonly IFastContentKeyDecryptor _fastContentKeyDecryptor;

    public RenameMoveCryptLocalMemberHelper(
        IFastContentKeyDecryptor fastContentKeyDecryptor,
        IContentKeyEncryptor contentKeyEncryptor)
    {
        _fastContentKeyDecryptor = fastContentKeyDecryptor;
        _contentKeyEncryptor = contentKeyEncryptor;
    }

    /// <summary>
    /// File variant. localMember.Name is used as the name the stored key was encrypted under, and
    /// newNamePlain is used for the new encryption, so the member must still carry its old name
    /// when this runs.
    /// </summary>
    public void UpdateKeyMember(
        LocalMember localMember,
        ContentKey newParentKey,
        IFileName names,
        string newNamePlain,
        long newParentId,
        IFastChangesetCache fastChangesetCache)
    {
        // A crypt member without a key entry is rejected before anything in the cache is read or
        // changed.
        if (!localMember.KeyId.HasValue)
        {
            throw new ArgumentException("RenameMoveCryptFileLocalMemberStrategy: Crypt member has no keyfile");
        }
        var localKeyMember = fastChangesetCache.FindById(localMember.KeyId.Value);

        // The old parent key is resolved by walking the cache, so the stored bytes can be
        // decrypted in their current context.
        var oldParentKey = _fastContentKeyDecryptor.DecryptParentKeyRecursively(localMember, fastChangesetCache);
        var contentKey = _contentKeyEncryptor.Decrypt(
            localKeyMember.EncryptedBytes,
            oldParentKey,
            localMember.Name);

        var encryptedBytes = _contentKeyEncryptor.Encrypt(
            contentKey,
            newParentKey,
            newNamePlain);

        localKeyMember.EncryptedBytes = encryptedBytes;
        // Name and EncryptedName both receive the same key file name.
        localKeyMember.Name = names.KeyFileName;
        localKeyMember.EncryptedName = names.KeyFileName;

        localKeyMember.ParentId = newParentId;
        // An entry already queued as an add, delete or other edit keeps that action; only an
        // untouched entry is promoted to Update, so a pending insert is not turned into an
        // update.
        localKeyMember.DbAction = localKeyMember.DbAction == DbAction.None 
            ? DbAction.Update 
            : localKeyMember.DbAction;

        fastChangesetCache.UpdateItemById(localKeyMember);
    }

    public void UpdateKeyMember(
        LocalMember folder,
        ContentKey newParentKey,
        IDirName names,
        string newNamePlain,
        IFastChangesetCache fastChangesetCache)
    {
        if (!folder.KeyId.HasValue)
        {
            throw new ArgumentException("RenameMoveCryptFileLocalMemberStrategy: Crypt member has no keyfile");
        }
        var localKeyMember = fastChangesetCache.FindById(folder.KeyId.Value);

        // Folder variant obtains the content key directly from the member rather than decrypting
        // the stored key bytes here. The key entry's ParentId is not touched.
        var contentKey = _fastContentKeyDecryptor.DecryptMemberKeyRecursively(folder, fastChangesetCache);

        var encryptedBytes = _contentKeyEncryptor.Encrypt(
            contentKey,
            newParentKey,
            newNamePlain);

        localKeyMember.EncryptedBytes = encryptedBytes;
        localKeyMember.Name = names.KeyFileName;
        localKeyMember.EncryptedName = names.KeyFileName;

        // Same promotion rule as the file variant: only an entry with no pending action becomes
        // Update.
        localKeyMember.DbAction = localKeyMember.DbAction == DbAction.None
            ? DbAction.Update
            : localKeyMember.DbAction;

        fastChangesetCache.UpdateItemById(localKeyMember);
    }
    
    public void UpdateOverflowMember(
        LocalMember fileLocalMember,
        IFileName names,
        long newParentId,
        IFastChangesetCache fastChangesetCache)
    {
        // The old overflow entry is deleted before the new one is created, and a member with no
        // OverflowId skips the deletion.
        var overflowMember = GetOverflowFile(fileLocalMember, fastChangesetCache);

        RemoveOldOverflowFile(overflowMember, fastChangesetCache);
        CreateNewOverflowFile(names.OverflowFileName, names.OverflowData, fileLocalMember, newParentId, fastChangesetCache);
    }

    public void UpdateOverflowMember(
        LocalMember folder,
        IDirName names,
        IFastChangesetCache fastChangesetCache)
    {
        var overflowMember = GetOverflowFile(folder, fastChangesetCache);

        RemoveOldOverflowFile(overflowMember, fastChangesetCache);
        // The new overflow entry is parented under the folder itself, using folder.Id, not under
        // the folder's parent.
        CreateNewOverflowFile(names.OverflowFileName, names.OverflowData, folder, folder.Id, fastChangesetCache);
    }

    private void RemoveOldOverflowFile(FileSystemEntry overflowMember, IFastChangesetCache fastChangesetCache)
    {
        // Null means the member had no overflow entry, so there is nothing to delete.
        if (overflowMember == null)
        {
            return;
        }

        overflowMember.DbAction = DbAction.Delete;
        fastChangesetCache.UpdateItemById(overflowMember);
    }

    private static bool RequiresOverflow(string overflowFileName)
    {
        // A null or empty overflow name means the new name needs no overflow entry.
        return !string.IsNullOrEmpty(overflowFileName);
    }
    
    private FileSystemEntry GetOverflowFile(LocalMember fileLocalMember, IFastChangesetCache fastChangesetCache)
    {
        return fileLocalMember.OverflowId.HasValue
            ? fastChangesetCache.FindById(fileLocalMember.OverflowId.Value)
            : null;
    }
    
    private void CreateNewOverflowFile(string overflowFileName, byte[] overflowData, LocalMember localMember, long newParentId, IFastChangesetCache fastChangesetCache)
    {
        if (!RequiresOverflow(overflowFileName))
        {
            // Clearing OverflowId stops the member from referencing the entry that was just marked
            // for deletion.
            localMember.OverflowId = null;
            return;
        }

        // Each call builds a new entry with a fresh GUID queued as Insert, instead of reusing the
        // deleted one.
        var newOverflowMember = new FileSystemEntry
        {
            FileGuid = Guid.NewGuid().ToString(),
            EncryptedName = overflowFileName,
            EncryptedBytes = overflowData,
            Name = overflowFileName,
            IsCrypt = true,
            ParentId = newParentId,
            IsFolder = false,
            DbAction = DbAction.Insert,
        };

        fastChangesetCache.AddEntry(newOverflowMember);
        // Id is read after AddEntry, so the member links to whatever id the entry holds once it
        // has been added to the cache.
        localMember.OverflowId = newOverflowMember.Id;
    }
}
