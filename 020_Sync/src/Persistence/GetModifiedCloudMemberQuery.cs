/*
 * Returns the cloud members that lack a Chash or an Mhash, which this query treats as modified;
 * members that have both hashes are left out.
 */
using Common.DB.Models;

namespace Sync.Persistence;

public class GetModifiedCloudMemberQuery : ISyncDataQuery<IReadOnlyCollection<IReadonlyCloudMember>>
{
    public IReadOnlyCollection<IReadonlyCloudMember> Execute(IReadonlyMemberGraph readonlyMemberGraph)
    {
        var allEntriesFromNodesTable = readonlyMemberGraph.GetCloudMembers();
        var onlyModified = allEntriesFromNodesTable.Where(cm => cm.Chash == null || cm.Mhash == null).ToList();

        return onlyModified;
    }
}
