/*
 * Checks connectivity in several ways: a synchronous internet check, async API-availability checks
 * (through a given proxy, the default proxy, or a proxy with a cancellation token), and a
 * synchronous read of a test site through a proxy.
 */
using System.Net;
using System.Threading;
using System.Threading.Tasks;

namespace Core.Services
{
    public interface IInternetConnectionService
    {
        bool CanConnectToInternet();

        Task<bool> IsApiAvailable(IWebProxy proxy);

        Task<bool> IsApiAvailableDefaultProxy();

        Task<bool> IsApiAvailable(IWebProxy proxy, CancellationToken cancellationToken);

        bool ReadTestWebsite(IWebProxy proxy);
    }
}
