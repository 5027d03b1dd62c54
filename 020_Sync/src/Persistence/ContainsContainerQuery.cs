/*
 * Reports whether the graph holds a container whose Luid equals the assigned Luid.
 */
namespace Sync.Persistence;

public class ContainsContainerQuery : ISyncDataQuery<bool>
{
    public string Luid { private get; set; }

    public bool Execute(IReadonlyMemberGraph memberGraph)
    {
        return memberGraph.ContainsContainerByLuid(Luid);
    }
}
