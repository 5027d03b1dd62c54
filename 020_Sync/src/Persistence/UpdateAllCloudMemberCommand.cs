/*
 * Writes a batch of cloud members. Each member is first read by id through the graph, with the
 * result discarded, and then updated in the graph. After the loop, the whole list goes to the
 * repository in one UpdateAll call.
 */
using System.Collections.Generic;
using Common.DB.Models;
using JetBrains.Annotations;

namespace Sync.Persistence;

public class UpdateAllCloudMemberCommand : ISyncDataCommand
{
    public List<CloudMember> CloudMembers { private get; [CanBeNull] set; }

    public void Execute(IUnitOfWork unitOfWork)
    {
        foreach (CloudMember cloudMember in CloudMembers!)
        {
            LoadMemberIntoBuffer(unitOfWork, cloudMember.Id);
            unitOfWork.MemberGraph.Update(cloudMember);
        }

        unitOfWork.CloudMemberRepository.UpdateAll(CloudMembers!);
    }

    private static void LoadMemberIntoBuffer(IUnitOfWork unitOfWork, long localMemberId)
    {
        unitOfWork.MemberGraph.GetCloudMemberById(localMemberId);
    }
}
