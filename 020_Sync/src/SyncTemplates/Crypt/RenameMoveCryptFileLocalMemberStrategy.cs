using Common.DB.Models;
using Crypt;
using Sync.Crypt;
using Sync.SyncEngine;

namespace Sync.SyncTemplates.Crypt;

/// <summary>
/// A crypt file's encrypted name, key file and overflow file all derive from its plain name and its
/// parent's key, so a rename or move renews all three in the changeset cache. The key is
/// re-encrypted before the member's name or parent change, while the old ones still decrypt it.
/// </summary>
public class RenameMoveCryptFileLocalMemberStrategy : IRenameMoveLocalMemberStrategy
{
    private readonly IContentNameEncryptor _contentNameEncryptor;
    private readonly IFastContentKeyDecryptor _fastContentKeyDecryptor;
    private readonly IMemberHashesInvalidator _memberHashesInvalidator;
    private readonly IRenameMoveCryptLocalMemberHelper _renameMoveCryptLocalMemberHelper;

    public RenameMoveCryptFileLocalMemberStrategy(IFastContentKeyDecryptor fastContentKeyDecryptor, IContentNameEncryptor contentNameEncryptor,
        IRenameMoveCryptLocalMemberHelper renameMoveCryptLocalMemberHelper, IMemberHashesInvalidator memberHashesInvalidator)
    {
        _fastContentKeyDecryptor = fastContentKeyDecryptor;
        _contentNameEncryptor = contentNameEncryptor;
        _renameMoveCryptLocalMemberHelper = renameMoveCryptLocalMemberHelper;
        _memberHashesInvalidator = memberHashesInvalidator;
    }

    public void Rename(LocalMember localMember, string newName, IFastChangesetCache fastChangesetCache)
    {
        ContentKey parentKey = _fastContentKeyDecryptor.DecryptParentKeyRecursively(localMember, fastChangesetCache);
        Update(localMember, parentKey, newName, localMember.ParentId!.Value, fastChangesetCache);
        localMember.Name = newName;
    }

    public void Move(LocalMember localMember, LocalMember newParent, IFastChangesetCache fastChangesetCache)
    {
        ContentKey newParentKey = _fastContentKeyDecryptor.DecryptMemberKeyRecursively(newParent, fastChangesetCache);
        Update(localMember, newParentKey, localMember.Name, newParent.Id, fastChangesetCache);
        localMember.ParentId = newParent.Id;
        _memberHashesInvalidator.ChildCreatedIn(newParent);
    }

    private void Update(LocalMember localMember, ContentKey parentKey, string namePlain, long parentId, IFastChangesetCache fastChangesetCache)
    {
        IFileName names = _contentNameEncryptor.EncryptFileName(namePlain, parentKey);
        _renameMoveCryptLocalMemberHelper.UpdateKeyMember(localMember, parentKey, names, namePlain, parentId, fastChangesetCache);
        _renameMoveCryptLocalMemberHelper.UpdateOverflowMember(localMember, names, parentId, fastChangesetCache);
        localMember.EncryptedName = names.EncryptedFileName;
    }
}
