/*
 * Returns the member graph's Size, unchanged, as the query result.
 */
namespace Sync.Persistence;

public sealed class CountQuery : ISyncDataQuery<long>
{
    public long Execute(IReadonlyMemberGraph readonlyMemberGraph)
    {
        return readonlyMemberGraph.Size;
    }
}
