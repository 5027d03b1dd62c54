/*
 * Looks up a local member by LocalMemberId, returning null when the graph reports no such Id;
 * otherwise it returns the graph's member.
 */
using Common.DB.Models;

namespace Sync.Persistence;

public class FindLocalByIdQuery : ISyncDataQuery<LocalMember?>
{
    public long LocalMemberId { private get; set; }

    public LocalMember? Execute(IReadonlyMemberGraph memberGraph)
    {
        if (!memberGraph.ContainsLocalMemberById(LocalMemberId)) return null;
        return memberGraph.GetLocalMemberById(LocalMemberId);
    }
}
