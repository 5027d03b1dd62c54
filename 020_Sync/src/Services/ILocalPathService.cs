/*
 * Resolves a member's local path; one overload takes an explicit ISyncDataStore.
 */
using Common.DB.Models;
using Sync.Persistence;

namespace Sync.Services
{
    public interface ILocalPathService
    {
        string GetLocalPath(IReadonlyLocalMember member);
        string GetLocalPath(IReadonlyLocalMember member, ISyncDataStore store);
    }
}
