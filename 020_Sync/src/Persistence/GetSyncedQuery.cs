/*
 * Builds a map, keyed by Luid, of the local members that have both a Luid and a ParentId; members
 * without a ParentId are left out. Two members with the same Luid make ToDictionary throw.
 */
using Common.DB.Models;

namespace Sync.Persistence;

public class GetSyncedQuery : ISyncDataQuery<Dictionary<string, LocalMember>>
{
    public Dictionary<string, LocalMember> Execute(IReadonlyMemberGraph readonlyMemberGraph)
    {
        return readonlyMemberGraph.GetLocalMembers()
            .Where(IsSynced)
            .ToDictionary(member => member.Luid, member => member);
    }

    public bool IsSynced(LocalMember member)
    {
        if (member.Luid != null) return member.ParentId.HasValue;

        return false;
    }
}
