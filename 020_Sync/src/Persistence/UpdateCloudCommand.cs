/*
 * Writes one cloud member: reads it by id through the graph and discards the result, updates the
 * graph with the given instance, then updates the repository. CloudMember must be set before
 * Execute.
 */
using Common.DB.Models;
using JetBrains.Annotations;

namespace Sync.Persistence;

public class UpdateCloudCommand : ISyncDataCommand
{
    [CanBeNull] public CloudMember CloudMember { get; set; }

    public void Execute(IUnitOfWork unitOfWork)
    {
        LoadMemberIntoBuffer(unitOfWork, CloudMember!.Id);
        unitOfWork.MemberGraph.Update(CloudMember!);
        unitOfWork.CloudMemberRepository.Update(CloudMember!);
    }

    private static void LoadMemberIntoBuffer(IUnitOfWork unitOfWork, long cloudMemberId)
    {
        unitOfWork.MemberGraph.GetCloudMemberById(cloudMemberId);
    }
}
