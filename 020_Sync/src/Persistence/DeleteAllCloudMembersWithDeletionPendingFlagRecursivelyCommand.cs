/*
 * Deletes the cloud member with CloudMemberId and every cloud member below it, but only those
 * carrying DeletionPending. Each one is removed from both the member graph and, by Pid, from the
 * cloud member repository. The subtree is gathered depth-first into one list before any deletion,
 * so removing members cannot disturb the walk.
 */
using Common.DB.Models;

namespace Sync.Persistence;

public class DeleteAllCloudMembersWithDeletionPendingFlagRecursivelyCommand : ISyncDataCommand
{
    public long CloudMemberId { get; set; }

    public void Execute(IUnitOfWork unitOfWork)
    {
        var cloudMember = unitOfWork.MemberGraph.GetCloudMemberById(CloudMemberId);
        foreach (var member in GetChildrenRecursivelyWhereDeletionPending(cloudMember, [cloudMember], unitOfWork.MemberGraph))
        {
            unitOfWork.MemberGraph.Delete(member);
            unitOfWork.CloudMemberRepository.DeleteByPid(member.Pid);
        }
    }

    private static IReadOnlyCollection<IReadonlyCloudMember> GetChildrenRecursivelyWhereDeletionPending(CloudMember parent, List<IReadonlyCloudMember> entries, IReadonlyMemberGraph readonlyMemberGraph)
    {
        return GetChildrenRecursively(parent, entries, readonlyMemberGraph)
            .Where(mem => mem.DeletionPending)
            .ToList();
    }

    private static List<IReadonlyCloudMember> GetChildrenRecursively(IReadonlyCloudMember parent, List<IReadonlyCloudMember> entries, IReadonlyMemberGraph readonlyMemberGraph)
    {
        foreach (var child in readonlyMemberGraph.GetChildrenOf(parent))
        {
            // Only folders are descended into. A folder's descendants are added before the folder
            // itself, so a subfolder's contents are deleted ahead of it; the starting member comes
            // first, because it seeds the list.
            if (child.IsFolder) entries = GetChildrenRecursively(child, entries, readonlyMemberGraph);
            entries.Add(child);
        }

        return entries;
    }
}
