/*
 * Purges every cloud member flagged DeletionPending. The flagged members are first removed one by
 * one from the in-memory member graph, then removed from the repository by a single bulk call.
 */
using Common.DB.Models;
using System.Linq;

namespace Sync.Persistence;

public class DeleteAllCloudMemberWithDeletionPendingTrueCommand : ISyncDataCommand
{
    public void Execute(IUnitOfWork unitOfWork)
    {
        var cloudMembersWithDeletionPendingTrue = unitOfWork.MemberGraph.GetCloudMembers()
            .Where(cloudMember => cloudMember.DeletionPending);

        foreach (var cloudMemberWithDeletionPendingTrue in cloudMembersWithDeletionPendingTrue)
        {
            unitOfWork.MemberGraph.Delete(cloudMemberWithDeletionPendingTrue);
        }

        unitOfWork.CloudMemberRepository.DeleteAllWithDeletionPendingTrue();
    }
}
