/*
 * Returns the parent of the local member given to the constructor. A member with no ParentId
 * returns null without asking the graph.
 */
using Common.DB.Models;

namespace Sync.Persistence;

public class GetParentOfQuery : ISyncDataQuery<LocalMember>
{
    private readonly IReadonlyLocalMember _localMember;

    public GetParentOfQuery(IReadonlyLocalMember localMember)
    {
        _localMember = localMember;
    }

    public LocalMember Execute(IReadonlyMemberGraph readonlyMemberGraph)
    {
        if (!_localMember.ParentId.HasValue) return null;

        return readonlyMemberGraph.GetParentOf(_localMember);
    }
}
