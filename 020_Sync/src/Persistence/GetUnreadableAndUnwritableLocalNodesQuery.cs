/*
 * Lists the local members that lack read access or write access, so a member that fails only one
 * of the two checks is included.
 */
using Common.DB.Models;

namespace Sync.Persistence;

public class GetUnreadableAndUnwritableLocalNodesQuery : ISyncDataQuery<List<IReadonlyLocalMember>>
{
    public List<IReadonlyLocalMember> Execute(IReadonlyMemberGraph memberGraph)
    {
        var allNodes = memberGraph.GetLocalMembers();
        return allNodes
            .Where(node => !node.Readable || !node.Writable)
            .Cast<IReadonlyLocalMember>()
            .ToList();
    }
}
