/*
 * Looks up a cloud member by Id, returning null when the graph reports no such Id instead of
 * calling the throwing lookup.
 */
using Common.DB.Models;

namespace Sync.Persistence;

public sealed class FindCloudByIdQuery : ISyncDataQuery<CloudMember?>
{
    public long Id { get; set; }

    public CloudMember? Execute(IReadonlyMemberGraph readonlyMemberGraph)
    {
        if (!readonlyMemberGraph.ContainsCloudMemberById(Id)) return null;
        return readonlyMemberGraph.GetCloudMemberById(Id);
    }
}
