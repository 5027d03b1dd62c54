/*
 * Looks up a local member by a Pid fixed at construction, returning null when the graph reports no
 * such Pid.
 */
using Common.DB.Models;

namespace Sync.Persistence;

public sealed class FindLocalByPidQuery : ISyncDataQuery<LocalMember?>
{
    public LocalMember? Execute(IReadonlyMemberGraph memberGraph)
    {
        if (!memberGraph.ContainsLocalMemberByPid(Pid)) return null;
        return memberGraph.GetLocalMemberByPid(Pid);
    }

    public string Pid { private get; init; } = string.Empty;
}
