/*
 * Returns the graph's local member root as a LocalMember and needs no parameters.
 */
using Common.DB.Models;

namespace Sync.Persistence;

public class GetLocalRootQuery : ISyncDataQuery<LocalMember>
{
    public LocalMember Execute(IReadonlyMemberGraph memberGraph)
    {
        return memberGraph.GetLocalMemberRoot();
    }
}
