/*
 * Deletes an encrypted file together with its key and overflow members from the member graph and
 * the repositories. Execute loads the local member by id, clears its local parent's hashes, and
 * deletes it. If a cloud member with the same Pid exists, it clears that member's cloud parent's
 * hashes and deletes it too. The key and overflow members referenced by the main member are then
 * removed the same way, each with its cloud twin, but their parents are not invalidated. The unit
 * of work is held in a field, so the private helpers are valid only during Execute.
 */
using Common.DB.Models;

namespace Sync.Persistence;

public class R2LDeleteCryptFileCommand : ISyncDataCommand
{
    /// <summary>
    /// Assigned at the start of Execute and read by every helper below.
    /// </summary>
    private IUnitOfWork _unitOfWork = null!;
    public long LocalMemberId { get; set; }

    public void Execute(IUnitOfWork unitOfWork)
    {
        _unitOfWork = unitOfWork;

        // There is no Contains check here, so LocalMemberId must exist in the graph.
        var localMember = _unitOfWork.MemberGraph.GetLocalMemberById(LocalMemberId);

        InvalidateLocalMemberParent(localMember.ParentId);
        DeleteLocalMember(localMember);
        
        if (TryGetCloudMember(localMember.Pid, out var cloudMember))
        {
            InvalidateCloudMemberParent(cloudMember!);
            DeleteCloudMember(cloudMember!);
        }

        // KeyId and OverflowId are read from the object already deleted above; a null id, or one
        // missing from the graph, makes DeleteMemberById do nothing.
        DeleteMemberById(localMember.KeyId);
        DeleteMemberById(localMember.OverflowId);
    }

    private void DeleteMemberById(long? id)
    {
        if (TryGetLocalMember(id, out var internalLocalMember))
        {
            DeleteLocalMember(internalLocalMember!);

            if (TryGetCloudMember(internalLocalMember!.Pid, out var internalCloudMember))
            {
                DeleteCloudMember(internalCloudMember!);
            }
        }
    }

    private bool TryGetLocalMember(long? id, out LocalMember? localMember)
    {
        if (id != null && _unitOfWork.MemberGraph.ContainsLocalMemberById(id.Value))
        {
            localMember = _unitOfWork.MemberGraph.GetLocalMemberById(id.Value);
            return true;
        }

        localMember = null;
        return false;
    }

    private bool TryGetCloudMember(string pid, out CloudMember? cloudMember)
    {
        if (_unitOfWork.MemberGraph.ContainsCloudMemberByPid(pid))
        {
            cloudMember = _unitOfWork.MemberGraph.GetCloudMemberByPid(pid);
            return true;
        }

        cloudMember = null;
        return false;
    }

    private void DeleteLocalMember(LocalMember localMember)
    {
        _unitOfWork.MemberGraph.Delete(localMember);
        _unitOfWork.LocalMemberRepository.DeleteById(localMember.Id);
    }

    private void DeleteCloudMember(CloudMember cloudMember)
    {
        _unitOfWork.MemberGraph.Delete(cloudMember);
        _unitOfWork.CloudMemberRepository.DeleteById(cloudMember.Id);
    }

    private void InvalidateLocalMemberParent(long? parentId)
    {
        // A member with no parent, or one whose parent is not loaded in the graph, skips the
        // invalidation.
        if (parentId == null || !_unitOfWork.MemberGraph.ContainsLocalMemberById(parentId.Value))
        {
            return;
        }

        var localMember = _unitOfWork.MemberGraph.GetLocalMemberById(parentId.Value);
        // Only the parent's Mhash and Chash are cleared; its other fields are written back
        // unchanged.
        localMember.Mhash = null;
        localMember.Chash = null;
        _unitOfWork.MemberGraph.Update(localMember);
        _unitOfWork.LocalMemberRepository.Update(localMember);
    }

    private void InvalidateCloudMemberParent(CloudMember cloudMember)
    {
        // Top-level cloud members (HasParent false), or those whose parent Pid is not in the
        // graph, are skipped.
        if (!cloudMember.HasParent || !_unitOfWork.MemberGraph.ContainsCloudMemberByPid(cloudMember.ParentPid))
        {
            return;
        }

        // Despite its name, this variable holds the cloud parent, which is why it is saved through
        // CloudMemberRepository.
        var localMember = _unitOfWork.MemberGraph.GetCloudMemberByPid(cloudMember.ParentPid);
        localMember.Mhash = null;
        localMember.Chash = null;
        _unitOfWork.MemberGraph.Update(localMember);
        _unitOfWork.CloudMemberRepository.Update(localMember);
    }
}
