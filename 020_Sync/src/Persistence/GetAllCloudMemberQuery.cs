/*
 * Returns the graph's full cloud member collection as is; the query adds no filtering or copying.
 */
using Common.DB.Models;

namespace Sync.Persistence;

public class GetAllCloudMemberQuery : ISyncDataQuery<IReadOnlyCollection<CloudMember>>
{
    public IReadOnlyCollection<CloudMember> Execute(IReadonlyMemberGraph readonlyMemberGraph)
    {
        return readonlyMemberGraph.GetCloudMembers();
    }
}
