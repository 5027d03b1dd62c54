/*
 * Asynchronously compares a LocalMember's content with an ApiMember's; the result is true when
 * they are equal.
 */
using System.Threading.Tasks;
using Common.DB.Models;
using Sync.Synchronization;

namespace Sync.Services
{
    public interface ICryptFileComparer
    {
        Task<bool> LocalContentEqualsRemoteContent(LocalMember localMember, ApiMember apiMember);
    }
}
