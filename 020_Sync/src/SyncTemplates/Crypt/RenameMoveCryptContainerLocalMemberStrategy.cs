using Common.DB.Models;
using Common.Enumerations;
using Core.Crypt;
using Sync.Crypt;
using Sync.SyncEngine;

namespace Sync.SyncTemplates.Crypt;

/// <summary>
/// A container's key is bound to its plain and random names, not to its parent: a rename
/// re-encrypts the key file in the changeset cache under the new plain name (the random name
/// stays), a move only changes the parent.
/// </summary>
public class RenameMoveCryptContainerLocalMemberStrategy : IRenameMoveLocalMemberStrategy
{
    private readonly IContainerEncryptor _containerEncryptor;
    private readonly IFastContentKeyDecryptor _fastContentKeyDecryptor;
    private readonly IMemberHashesInvalidator _memberHashesInvalidator;

    public RenameMoveCryptContainerLocalMemberStrategy(IFastContentKeyDecryptor fastContentKeyDecryptor, IContainerEncryptor containerEncryptor,
        IMemberHashesInvalidator memberHashesInvalidator)
    {
        _fastContentKeyDecryptor = fastContentKeyDecryptor;
        _containerEncryptor = containerEncryptor;
        _memberHashesInvalidator = memberHashesInvalidator;
    }

    public void Rename(LocalMember localMember, string newName, IFastChangesetCache fastChangesetCache)
    {
        if (localMember.KeyId.HasValue)
        {
            var containerKey = _fastContentKeyDecryptor.DecryptMemberKeyRecursively(localMember, fastChangesetCache);
            var keyMember = fastChangesetCache.FindById(localMember.KeyId.Value);
            keyMember.EncryptedBytes = _containerEncryptor.EncryptContainerKey(containerKey, newName, localMember.EncryptedName);
            // An entry already queued for another action keeps it, as in the other crypt members.
            keyMember.DbAction = keyMember.DbAction == DbAction.None ? DbAction.Update : keyMember.DbAction;
            fastChangesetCache.UpdateItemById(keyMember);
        }

        localMember.Name = newName;
        _memberHashesInvalidator.Renamed(localMember);
    }

    public void Move(LocalMember localMember, LocalMember newParent, IFastChangesetCache fastChangesetCache)
    {
        localMember.ParentId = newParent.Id;
        _memberHashesInvalidator.ChildCreatedIn(newParent);
    }
}
