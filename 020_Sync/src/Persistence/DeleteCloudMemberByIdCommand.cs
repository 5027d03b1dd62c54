/*
 * Finds the cloud member with CloudMemberId in the member graph, removes it from the graph, then
 * deletes its cloud repository row by the same id.
 */
namespace Sync.Persistence;

public class DeleteCloudMemberByIdCommand : ISyncDataCommand
{
    public long CloudMemberId { get; set; }

    public void Execute(IUnitOfWork unitOfWork)
    {
        var cloudMember = unitOfWork.MemberGraph.GetCloudMemberById(CloudMemberId);
        unitOfWork.MemberGraph.Delete(cloudMember);
        unitOfWork.CloudMemberRepository.DeleteById(cloudMember.Id);
    }
}
