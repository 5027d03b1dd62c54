/*
 * Deletes an encrypted file member together with its key and overflow companion members, on both
 * the cloud and the local side. The cloud side runs first because the key and overflow pids are
 * read from local members in the graph, which DeleteLocal removes. Each single deletion removes
 * the member from the graph first and then from its repository.
 */
using Common.DB.Models;
using Core.Utils;

namespace Sync.Persistence;

public class DeleteCryptFileCommand : ISyncDataCommand
{
    /// <summary>
    /// Defaults to an empty LocalMember, so the property has a non-null value before a caller
    /// assigns one.
    /// </summary>
    public IReadonlyLocalMember EncryptedFileMember { private get; set; } = new LocalMember();

    public void Execute(IUnitOfWork unitOfWork)
    {
        DeleteCloud(unitOfWork);
        DeleteLocal(unitOfWork);
    }

    private static void DeleteLocalMember(IUnitOfWork unitOfWork, long id)
    {
        var localmember = unitOfWork.MemberGraph.GetLocalMemberById(id);
        unitOfWork.MemberGraph.Delete(localmember);
        unitOfWork.LocalMemberRepository.DeleteById(id);
    }

    /// <summary>
    /// Does not check whether the graph holds the pid; the callers in DeleteCloud skip only empty
    /// pids.
    /// </summary>
    private static void DeleteCloudMember(IUnitOfWork unitOfWork, string pid)
    {
        var cloudMember = unitOfWork.MemberGraph.GetCloudMemberByPid(pid);
        unitOfWork.MemberGraph.Delete(cloudMember);
        unitOfWork.CloudMemberRepository.DeleteByPid(pid);
    }

    /// <summary>
    /// Returns an empty string when KeyId is unset or the graph no longer holds that member;
    /// DeleteCloud treats an empty string as nothing to delete.
    /// </summary>
    private string GetKeyPid(IUnitOfWork unitOfWork)
    {
        var keyId = EncryptedFileMember.KeyId;
        return keyId.HasValue && unitOfWork.MemberGraph.ContainsLocalMemberById(keyId.Value) ? unitOfWork.MemberGraph.GetLocalMemberById(keyId.Value).Pid : string.Empty;
    }

    private string GetOverflowPid(IUnitOfWork unitOfWork)
    {
        var overflowId = EncryptedFileMember.OverflowId;
        return overflowId.HasValue && unitOfWork.MemberGraph.ContainsLocalMemberById(overflowId.Value)
                   ? unitOfWork.MemberGraph.GetLocalMemberById(overflowId.Value).Pid
                   : string.Empty;
    }

    private void DeleteLocal(IUnitOfWork unitOfWork)
    {
        // The file member itself is deleted without a containment check, unlike the key and
        // overflow members below.
        DeleteLocalMember(unitOfWork, EncryptedFileMember.Id);

        if (EncryptedFileMember.KeyId.HasValue)
        {
            if (unitOfWork.MemberGraph.ContainsLocalMemberById(EncryptedFileMember.KeyId.Value))
            {
                DeleteLocalMember(unitOfWork, EncryptedFileMember.KeyId.Value);
            }
        }

        if (EncryptedFileMember.OverflowId.HasValue)
        {
            if (unitOfWork.MemberGraph.ContainsLocalMemberById(EncryptedFileMember.OverflowId.Value))
            {
                DeleteLocalMember(unitOfWork, EncryptedFileMember.OverflowId.Value);
            }
        }
    }

    private void DeleteCloud(IUnitOfWork unitOfWork)
    {
        // Both pids are captured before any deletion, while the companion members can still be
        // looked up.
        var keyPid = GetKeyPid(unitOfWork);
        var overflowPid = GetOverflowPid(unitOfWork);

        // A file without a Pid has no cloud record, so only its companions are considered on the
        // cloud side.
        if (!string.IsNullOrEmpty(EncryptedFileMember.Pid))
        {
            DeleteCloudMember(unitOfWork, EncryptedFileMember.Pid);
        }

        if (!string.IsNullOrEmpty(keyPid))
        {
            DeleteCloudMember(unitOfWork, keyPid);
        }

        if (!string.IsNullOrEmpty(overflowPid))
        {
            DeleteCloudMember(unitOfWork, overflowPid);
        }
    }
}
