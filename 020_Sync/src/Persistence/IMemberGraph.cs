/*
 * Adds writes to the read-only member graph: setting the local or cloud root, inserting, updating
 * and deleting local and cloud members, inserting and deleting containers, and Clear.
 */
using Common.DB.Models;

namespace Sync.Persistence;

public interface IMemberGraph : IReadonlyMemberGraph
{
    void SetRoot(LocalMember localMember);
    void SetRoot(CloudMember cloudMember);

    void Insert(LocalMember localMember);
    void Update(LocalMember localMember);
    void Delete(IReadonlyLocalMember localMember);

    void Insert(CloudMember cloudMember);
    void Update(CloudMember cloudMember);
    void Delete(IReadonlyCloudMember cloudMember);

    void Insert(CryptContainer container);
    void Delete(CryptContainer container);

    void Clear();
}
