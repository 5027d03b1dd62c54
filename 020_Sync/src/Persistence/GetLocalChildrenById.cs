/*
 * Returns the direct children of the local member with LocalMemberId; callers can set the id but
 * cannot read it.
 */
using Common.DB.Models;

namespace Sync.Persistence;

public class GetLocalChildrenById : ISyncDataQuery<IEnumerable<IReadonlyLocalMember>>
{
    public long LocalMemberId { private get; set; }

    public IEnumerable<IReadonlyLocalMember> Execute(IReadonlyMemberGraph readonlyMemberGraph)
    {
        var localParent = readonlyMemberGraph.GetLocalMemberById(LocalMemberId);
        return readonlyMemberGraph.GetChildrenOf(localParent);
    }
}
