/*
 * Maps each pid in Pids to its cloud member and skips pids the graph does not contain. The output
 * keeps the order of Pids, and a repeated pid is returned twice.
 */
using Common.DB.Models;

namespace Sync.Persistence;

public class GetCloudMemberByPidsQuery : ISyncDataQuery<IReadOnlyCollection<CloudMember>>
{
    public IEnumerable<string> Pids { get; set; }

    public IReadOnlyCollection<CloudMember> Execute(IReadonlyMemberGraph readonlyMemberGraph)
    {
        return Pids
            .Where(pid => readonlyMemberGraph.ContainsCloudMemberByPid(pid))
            .Select(pid => readonlyMemberGraph.GetCloudMemberByPid(pid))
            .ToList();
    }
}
