/*
 * Finds the cloud member with ParentPid in the read-only graph and returns that member's children
 * as the graph reports them, without changing anything.
 */
using Common.DB.Models;

namespace Sync.Persistence;

public class GetCloudMembersByParentPidQuery : ISyncDataQuery<IReadOnlyCollection<IReadonlyCloudMember>>
{
    public string ParentPid { get; set; }

    public IReadOnlyCollection<IReadonlyCloudMember> Execute(IReadonlyMemberGraph readonlyMemberGraph)
    {
        var cloudMember = readonlyMemberGraph.GetCloudMemberByPid(ParentPid);

        return readonlyMemberGraph.GetChildrenOf(cloudMember);
    }
}
