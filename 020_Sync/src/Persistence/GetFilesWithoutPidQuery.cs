/*
 * Lists the local members that are files and have no Pid, as read-only members; folders without a
 * Pid are left out.
 */
using Common.DB.Models;

namespace Sync.Persistence;

public class GetFilesWithoutPidQuery : ISyncDataQuery<List<IReadonlyLocalMember>>
{
    public List<IReadonlyLocalMember> Execute(IReadonlyMemberGraph readonlyMemberGraph)
    {
        return readonlyMemberGraph.GetLocalMembers()
            .Where(lm => lm.Pid == null && lm.IsFile)
            .Cast<IReadonlyLocalMember>()
            .ToList();
    }
}
