/*
 * Asynchronously compares a LocalMember with an ApiMember and returns true when they are equal.
 */
using System.Threading.Tasks;
using Common.DB.Models;
using Sync.Synchronization;

namespace Sync.Services
{
    public interface IFileComparer
    {
        Task<bool> LocalEqualsApi(LocalMember localMember, ApiMember apiMember);
    }
}
