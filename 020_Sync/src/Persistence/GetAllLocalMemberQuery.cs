/*
 * Returns the graph's full local member collection as is; the query adds no filtering or copying.
 */
using Common.DB.Models;

namespace Sync.Persistence;

public class GetAllLocalMemberQuery : ISyncDataQuery<IReadOnlyCollection<LocalMember>>
{
    public IReadOnlyCollection<LocalMember> Execute(IReadonlyMemberGraph readonlyMemberGraph)
    {
        return readonlyMemberGraph.GetLocalMembers();
    }
}
