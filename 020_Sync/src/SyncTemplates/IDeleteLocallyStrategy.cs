/*
 * Deletes a local member, given its member record and local path.
 */
using Common.DB.Models;

namespace Sync.SyncTemplates;

public interface IDeleteLocallyStrategy
{
    void Delete(LocalMember localMember, string localMemberPath);
}
