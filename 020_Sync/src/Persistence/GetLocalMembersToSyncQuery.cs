/*
 * Walks the local member tree breadth first from the root and pairs each local member with its
 * cloud member. It yields the members that need syncing: those with no cloud member, a cloud
 * member pending upload, or a Chash or Mhash that differs from the cloud member's. The result is
 * lazy, so the graph is walked again each time it is enumerated.
 */
using Common.DB.Models;
using Common.Enumerations;

namespace Sync.Persistence;

public class GetLocalMembersToSyncQuery : ISyncDataQuery<IEnumerable<IReadonlyLocalMember>>
{
    public IEnumerable<IReadonlyLocalMember> Execute(IReadonlyMemberGraph memberGraph)
    {
        return TraverseMemberGraph(memberGraph)
            .Where(IsLocalMemberToSync)
            .Select(mp => mp.LocalMember);
    }

    /// <summary>
    /// Each member's children are queued before the member is yielded, so the output goes level by
    /// level. For example, root R with children a and b yields R, a, b, then a's children, then
    /// b's.
    /// </summary>
    private static IEnumerable<MemberPair> TraverseMemberGraph(IReadonlyMemberGraph memberGraph)
    {
        var queue = new Queue<IReadonlyLocalMember>();
        queue.Enqueue(memberGraph.GetLocalMemberRoot());

        while (queue.Any())
        {
            var localMember = queue.Dequeue();
            EnqueueChildren(memberGraph, localMember, queue);

            yield return CreateMemberPair(memberGraph, localMember);
        }
    }

    private static MemberPair CreateMemberPair(IReadonlyMemberGraph memberGraph, IReadonlyLocalMember localMember)
    {
        var cloudMember = memberGraph.GetCloudMemberOf(localMember);
        return new MemberPair { LocalMember = localMember, CloudMember = cloudMember };
    }

    private static void EnqueueChildren(IReadonlyMemberGraph memberGraph, IReadonlyLocalMember localMember,
        Queue<IReadonlyLocalMember> queue)
    {
        foreach (var child in memberGraph.GetChildrenOf(localMember)) queue.Enqueue(child);
    }

    private static bool IsLocalMemberToSync(MemberPair memberPair)
    {
        return IsLocalMemberToSync(memberPair.LocalMember, memberPair.CloudMember);
    }

    /// <summary>
    /// A missing cloud member makes the member count as needing sync by itself, so the method
    /// returns before the hash checks. Because of this, the null handling inside the helpers is
    /// never reached from here.
    /// </summary>
    private static bool IsLocalMemberToSync(IReadonlyLocalMember localMember, CloudMember cloudMember)
    {
        if (cloudMember == null)
            return true;

        return IsUploadPending(cloudMember) || CHashesAreDifferent(localMember, cloudMember) ||
               MHashesAreDifferent(localMember, cloudMember);
    }

    private static bool MHashesAreDifferent(IReadonlyLocalMember localMember, CloudMember cloudMember)
    {
        return localMember.Mhash != cloudMember?.Mhash;
    }

    private static bool CHashesAreDifferent(IReadonlyLocalMember localMember, CloudMember cloudMember)
    {
        return localMember.Chash != cloudMember?.Chash;
    }

    private static bool IsUploadPending(CloudMember cloudMember)
    {
        if (cloudMember == null)
            return false;

        return cloudMember.PendingTransferState == PendingTransferState.Upload;
    }

    private class MemberPair
    {
        public IReadonlyLocalMember LocalMember { get; set; }
        public CloudMember CloudMember { get; set; }
    }
}
