/*
 * Answers whether the member graph holds a local member whose Id equals LocalMemberId.
 */
namespace Sync.Persistence;

public class ContainsByLocalIdQuery : ISyncDataQuery<bool>
{
    public long LocalMemberId { private get; set; }

    public bool Execute(IReadonlyMemberGraph memberGraph)
    {
        return memberGraph.ContainsLocalMemberById(LocalMemberId);
    }
}
