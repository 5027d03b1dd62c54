/*
 * Deletes one unencrypted member: first its cloud counterpart, if it has one, and then its local
 * record. Each deletion removes the member from the member graph and then from the matching
 * repository. LocalMember must be set before Execute runs.
 */
using Common.DB.Models;

namespace Sync.Persistence;

public class DeletePlainCommand : ISyncDataCommand
{
    public IReadonlyLocalMember LocalMember { private get; set; }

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

    private static void DeleteCloudMember(IUnitOfWork unitOfWork, string pid)
    {
        var cloudMember = unitOfWork.MemberGraph.GetCloudMemberByPid(pid);
        unitOfWork.MemberGraph.Delete(cloudMember);
        unitOfWork.CloudMemberRepository.DeleteByPid(pid);
    }

    private void DeleteLocal(IUnitOfWork unitOfWork)
    {
        DeleteLocalMember(unitOfWork, LocalMember.Id);
    }

    private void DeleteCloud(IUnitOfWork unitOfWork)
    {
        // A member without a Pid, or whose cloud member the graph no longer holds, skips the cloud
        // step, and its local record is still deleted.
        if (string.IsNullOrEmpty(LocalMember.Pid) || !unitOfWork.MemberGraph.ContainsCloudMemberByPid(LocalMember.Pid))
        {
            return;
        }

        DeleteCloudMember(unitOfWork, LocalMember.Pid);
    }
}
