/*
 * Renames an encrypted file or folder to a conflict name, together with its key and overflow
 * members. Execute loads the member and its key, then rewrites the key's bytes and names. It
 * removes any existing overflow member and creates a new one when the metadata carries an overflow
 * file name. Last, it renames the member itself and stores it. The member is saved last because
 * overflow handling changes its OverflowId, and that change is persisted only by
 * UpdateLocalMember.
 */
using Common.DB.Models;
using Sync.Persistence.DataTransferObjects;
using Sync.SyncEngine;

namespace Sync.Persistence;

public class RenameCryptFileOrFolderToConflictCommand : ISyncDataCommand
{
    public MetadataForRenameCryptMemberToConflict Metadata { get; set; }
    public IMemberHashesInvalidator MemberHashesInvalidator { get; set; } = null!;

    public void Execute(IUnitOfWork unitOfWork)
    {
        var localMember = unitOfWork.MemberGraph.GetLocalMemberById(Metadata.CryptMemberId);
        // The member must have a KeyId; a null value throws on .Value.
        var localKey = unitOfWork.MemberGraph.GetLocalMemberById(localMember.KeyId!.Value);

        UpdateLocalKey(unitOfWork, localKey);
        UpdateLocalOverflow(unitOfWork, localMember, localKey);
        UpdateLocalMember(unitOfWork, localMember);
    }

    private void UpdateLocalMember(IUnitOfWork unitOfWork, LocalMember localMember)
    {
        localMember.Name = Metadata.NewPlainName;
        localMember.EncryptedName = Metadata.NewEncryptedName;
        MemberHashesInvalidator.Renamed(localMember);
        unitOfWork.MemberGraph.Update(localMember);
        unitOfWork.LocalMemberRepository.Update(localMember);
    }

    private void UpdateLocalOverflow(IUnitOfWork unitOfWork, LocalMember localMember, LocalMember localKey)
    {
        var overflowMember = GetOverflowFile(unitOfWork, localMember.OverflowId);
        RemoveOldOverflowFile(unitOfWork, localMember, overflowMember);
        // The new overflow file is placed under the key's parent, not under the member itself.
        CreateNewOverflowFile(unitOfWork, localMember, localKey.ParentId);
    }

    private void UpdateLocalKey(IUnitOfWork unitOfWork, LocalMember localKey)
    {
        localKey.EncryptedBytes = Metadata.NewKeyFileBytes;
        localKey.Name = Metadata.NewKeyFileName;
        // The key's plain and encrypted names are both set to the same new key file name.
        localKey.EncryptedName = Metadata.NewKeyFileName;
        unitOfWork.MemberGraph.Update(localKey);
        unitOfWork.LocalMemberRepository.Update(localKey);
    }

    private static LocalMember? GetOverflowFile(IUnitOfWork unitOfWork, long? overflowId)
    {
        // A null OverflowId, or one not present in the graph, yields no old overflow member to
        // remove.
        if (overflowId != null && unitOfWork.MemberGraph.ContainsLocalMemberById(overflowId.Value))
        {
            return unitOfWork.MemberGraph.GetLocalMemberById(overflowId.Value);
        }

        return null;
    }

    private static void RemoveOldOverflowFile(IUnitOfWork unitOfWork,
        LocalMember localMember,
        LocalMember? overflowMember)
    {
        if (overflowMember == null)
        {
            return;
        }

        // OverflowId is cleared before deletion, so the member no longer points at the removed row
        // even when no new overflow file is created.
        localMember.OverflowId = null;
        unitOfWork.MemberGraph.Delete(overflowMember);
        unitOfWork.LocalMemberRepository.DeleteById(overflowMember.Id);
    }

    private void CreateNewOverflowFile(IUnitOfWork unitOfWork, LocalMember localMember, long? parentId)
    {
        if (!RequiresOverflow())
        {
            return;
        }

        var overflowFile = new LocalMember
        {
            FileGuid = Guid.NewGuid().ToString(),
            EncryptedName = Metadata.NewOverflowFileName!,
            EncryptedBytes = Metadata.NewOverflowFileBytes,
            Name = Metadata.NewOverflowFileName,
            IsCrypt = true,
            ParentId = parentId,
            IsFolder = false
        };

        unitOfWork.LocalMemberRepository.Insert(overflowFile);
        unitOfWork.MemberGraph.Insert(overflowFile);
        // Id is read after the repository insert, so OverflowId takes whatever Id the insert
        // leaves on the new object.
        localMember.OverflowId = overflowFile.Id;
    }

    private bool RequiresOverflow()
    {
        // A null or empty new overflow name means no overflow file; any old one has still been
        // removed by this point.
        return !string.IsNullOrEmpty(Metadata.NewOverflowFileName);
    }
}
