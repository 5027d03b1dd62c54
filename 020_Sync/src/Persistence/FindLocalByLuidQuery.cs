/*
 * Looks up a local member by Luid, returning null when no member carries it, and the graph's
 * member otherwise.
 */
using Common.DB.Models;

namespace Sync.Persistence;

public class FindLocalByLuidQuery : ISyncDataQuery<LocalMember?>
{
    public string Luid { get; set; }

    public LocalMember? Execute(IReadonlyMemberGraph memberGraph)
    {
        if (!memberGraph.ContainsLocalMemberByLuid(Luid)) return null;
        return memberGraph.GetLocalMemberByLuid(Luid);
    }
}
