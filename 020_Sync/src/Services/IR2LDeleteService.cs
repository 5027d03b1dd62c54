/*
 * Deletes a LocalMember at the given path synchronously.
 */
using Common.DB.Models;

namespace Sync.Services;

public interface IR2LDeleteService
{
    void Delete(LocalMember localMember, string localMemberPath);
}
