/*
 * Executes an API method object with the current access token and returns its typed result.
 */
using System.Threading.Tasks;

namespace Core.API
{
    public interface IBaseApiService
    {
        Task<T> ExecuteWithAccessTokenAsync<T>(BaseMethod<T> apiMethod);
    }
}
