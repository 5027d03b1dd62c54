/*
 * Returns the graph's cloud member root and needs no parameters.
 */
using Common.DB.Models;

namespace Sync.Persistence;

public class GetCloudRootQuery : ISyncDataQuery<CloudMember>
{
    public CloudMember Execute(IReadonlyMemberGraph memberGraph)
    {
        return memberGraph.GetCloudMemberRoot();
    }
}
