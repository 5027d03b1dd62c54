/*
 * Looks up a cloud member by Pid, returning null when the graph reports no such Pid; otherwise it
 * returns the graph's member.
 */
using Common.DB.Models;

namespace Sync.Persistence;

public sealed class FindCloudByPidQuery : ISyncDataQuery<CloudMember?>
{
    public CloudMember? Execute(IReadonlyMemberGraph memberGraph)
    {
        if (!memberGraph.ContainsCloudMemberByPid(Pid)) return null;
        return memberGraph.GetCloudMemberByPid(Pid);
    }

    public string Pid { private get; set; } = string.Empty;
}
