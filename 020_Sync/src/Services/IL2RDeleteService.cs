/*
 * Asynchronously deletes the given ApiMember, with no result value.
 */
using System.Threading.Tasks;
using Common.DB.Models;

namespace Sync.Services
{
    public interface IL2RDeleteService
    {
        Task Delete(ApiMember apiMember);
    }
}
