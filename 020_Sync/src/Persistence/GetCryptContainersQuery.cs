/*
 * Picks the local members whose EncryptedName is not null and passes IsContainerName, and returns
 * them as read-only members.
 */
using Common.DB.Models;
using Core.Utils;

namespace Sync.Persistence;

public class GetCryptContainersQuery : ISyncDataQuery<List<IReadonlyLocalMember>>
{
    public List<IReadonlyLocalMember> Execute(IReadonlyMemberGraph readonlyMemberGraph)
    {
        return readonlyMemberGraph.GetLocalMembers()
            .Where(IsCryptContainer)
            .Cast<IReadonlyLocalMember>()
            .ToList();
    }

    public bool IsCryptContainer(LocalMember member)
    {
        // A null EncryptedName returns false before IsContainerName is called.
        return member.EncryptedName != null && member.EncryptedName.IsContainerName();
    }
}
