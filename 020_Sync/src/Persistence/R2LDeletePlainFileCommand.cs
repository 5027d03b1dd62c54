/*
 * Deletes a plain file's local member and, when one exists with the same Pid, its cloud member,
 * clearing the Mhash and Chash of each side's parent first. The steps match the main-member part
 * of R2LDeleteCryptFileCommand, without the key and overflow clean-up. The unit of work is stored
 * in a field for the helpers.
 */
using Common.DB.Models;

namespace Sync.Persistence;

public class R2LDeletePlainFileCommand : ISyncDataCommand
{
    private IUnitOfWork _unitOfWork = null!;
    public long LocalMemberId { get; set; }

    public void Execute(IUnitOfWork unitOfWork)
    {
        _unitOfWork = unitOfWork;

        // This lookup has no Contains check, so the id must already be in the graph.
        var localMember = _unitOfWork.MemberGraph.GetLocalMemberById(LocalMemberId);

        // The parent is invalidated before the child is deleted, using the ParentId still held by
        // the loaded object.
        InvalidateLocalMemberParent(localMember.ParentId);
        DeleteLocalMember(localMember);

        // A local file with no cloud counterpart is legal; only the local side is removed in that
        // case.
        if (TryGetCloudMember(localMember.Pid, out var cloudMember))
        {
            InvalidateCloudMemberParent(cloudMember!);
            DeleteCloudMember(cloudMember!);
        }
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
        if (parentId == null || !_unitOfWork.MemberGraph.ContainsLocalMemberById(parentId.Value))
        {
            return;
        }

        var localMember = _unitOfWork.MemberGraph.GetLocalMemberById(parentId.Value);
        localMember.Mhash = null;
        localMember.Chash = null;
        _unitOfWork.MemberGraph.Update(localMember);
        _unitOfWork.LocalMemberRepository.Update(localMember);
    }

    private void InvalidateCloudMemberParent(CloudMember cloudMember)
    {
        // Skips root-level cloud members and any parent Pid that is missing from the graph.
        if (!cloudMember.HasParent || !_unitOfWork.MemberGraph.ContainsCloudMemberByPid(cloudMember.ParentPid))
        {
            return;
        }

        var localMember = _unitOfWork.MemberGraph.GetCloudMemberByPid(cloudMember.ParentPid);
        localMember.Mhash = null;
        localMember.Chash = null;
        _unitOfWork.MemberGraph.Update(localMember);
        _unitOfWork.CloudMemberRepository.Update(localMember);
    }
}
