/*
 * Finds the cloud members flagged L2RRenameMovePending and returns the local members that share
 * their Pid.
 */
using System.Collections.Generic;
using Common.DB.Models;

namespace Sync.Persistence;

public class GetL2RPendingLocalMemberQuery : ISyncDataQuery<List<LocalMember>>
{
    public List<LocalMember> Execute(IReadonlyMemberGraph readonlyMemberGraph)
    {
        var pendingCloudMembers = readonlyMemberGraph.GetCloudMembers()
            .Where(cm => cm.L2RRenameMovePending);

        return GetLocalMembersByPid(pendingCloudMembers, readonlyMemberGraph).ToList();
    }

    /// <summary>
    /// A pending Pid with no local member in the graph is skipped, so the result can be shorter
    /// than the pending set. The iterator is lazy, and the ToList in Execute runs it once.
    /// </summary>
    private static IEnumerable<LocalMember> GetLocalMembersByPid(IEnumerable<CloudMember> pendingCloudMembers,
        IReadonlyMemberGraph readonlyMemberGraph)
    {
        foreach (var cloudMember in pendingCloudMembers)
            if (readonlyMemberGraph.ContainsLocalMemberByPid(cloudMember.Pid))
                yield return readonlyMemberGraph.GetLocalMemberByPid(cloudMember.Pid);
    }
}
