using System.Threading.Tasks;
using Core.API;

namespace Core.OAuth
{
    /// <summary>
    /// API Service which executes authenticated API calls via HTTPS or SSL/TLS
    /// </summary>
    public interface IOAuthApiService
    {
        /// <summary>
        /// Executes an API Method with an optional token.
        /// When no token is provided, the stored AccessToken will be used.
        /// Throws exception if API called failed e.g. due to internet connection or unauthorized access.
        /// </summary>
        Task<T> ExecuteAsync<T>(BaseMethod<T> apiMethod, API.BaseToken token = null);
    }
}
