/*
 * Reports two things: whether the operating system says an Internet connection exists, and whether
 * the configured test site answers a HEAD request within 11 seconds. On Windows, the first uses
 * wininet's InternetGetConnectedState. The reachability check runs ReadTestWebsite on the thread
 * pool and races it against a delay. Failures on either path are logged and reported as false.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Common.Adapter.WebRequest;
using Common.Logging;
using Common.Services;

namespace Core.Services
{
    public class InternetConnectionService : IInternetConnectionService
    {
        private readonly ILogger _logger;
        private readonly IApiConfiguration _apiConfiguration;
        private readonly IUserAgentProvider _userAgentProvider;
        private readonly IWebRequest _webRequest;

        /// <summary>
        /// This many milliseconds are given to Task.Delay, which is 11 seconds per reachability
        /// check.
        /// </summary>
        private const int Timeout = 11000;

        [System.Runtime.InteropServices.DllImport("wininet.dll", EntryPoint = "InternetGetConnectedState", SetLastError = true)]
        private static extern bool InternetGetConnectedState(out int lpdwFlags, int dwReserved);

        public InternetConnectionService(ILogger logger, IApiConfiguration apiConfiguration, IUserAgentProvider userAgentProvider, IWebRequest webRequest)
        {
            _logger = logger;
            _apiConfiguration = apiConfiguration;
            _userAgentProvider = userAgentProvider;
            _webRequest = webRequest;
        }

        public bool CanConnectToInternet()
        {
            try
            {
                return GetInternetConnectedStateByWininetDll();
            }
            catch (Exception e)
            {
                _logger.Error("Cannot get connected state", e);
                return false;
            }
        }

        private bool GetInternetConnectedStateByWininetDll()
        {
            // Other hosts go through WindowsHost.WinInet instead of the P/Invoke. Only the boolean
            // result is used; the connection flags are discarded.
            bool result = OperatingSystem.IsWindows() ? InternetGetConnectedState(out _, 0) : WindowsHost.WinInet.InternetGetConnectedState(out _, 0);

            if (!result)
            {
                _logger.Info("Invalid connection to the Internet.");
            }

            return result;
        }

        /// <summary>
        /// When the delay wins the race, false is returned. The ReadTestWebsite task is not stopped
        /// and keeps running in the background.
        /// </summary>
        public async Task<bool> IsApiAvailable(IWebProxy proxy)
        {
            Task<bool> task = Task.Run(() => ReadTestWebsite(proxy));
            if (await Task.WhenAny(task, Task.Delay(Timeout)) == task)
            {
                return task.Result;
            }

            _logger.Error("Too big timeout for checking connection");

            return false;
        }

        /// <summary>
        /// Use the WebProxy configured for the current user
        /// </summary>
        /// <returns></returns>
        public async Task<bool> IsApiAvailableDefaultProxy()
        {
            return await IsApiAvailable(_webRequest.DefaultWebProxy);
        }

        /// <summary>
        /// The token is passed to both Task.Run and the delay. Cancelling it ends the delay early,
        /// so unless the check has already finished, the method logs the timeout message and
        /// returns false.
        /// </summary>
        public async Task<bool> IsApiAvailable(IWebProxy proxy, CancellationToken cancellationToken)
        {
            Task<bool> task = Task.Run(() => ReadTestWebsite(proxy), cancellationToken);
            if (await Task.WhenAny(task, Task.Delay(Timeout, cancellationToken)) == task)
            {
                return task.Result;
            }

            _logger.Error("Too big timeout for checking connection");

            return false;
        }

        /// <summary>
        /// Runs synchronously with no timeout of its own; callers that need the 11-second bound go
        /// through IsApiAvailable. A null proxy leaves the client's default proxy in place. Any
        /// response that opens counts as reachable. An HTTP error status arrives as a WebException
        /// and yields false.
        /// </summary>
        public bool ReadTestWebsite(IWebProxy proxy)
        {
            try
            {
                using HeadWebClient client = new HeadWebClient();
                client.Headers.Add("user-agent", _userAgentProvider.GetUserAgent()); // Temporary workaround to bypass OVH filters

                if (proxy != null)
                {
                    client.Proxy = proxy;
                }

                using Stream stream = client.OpenRead(_apiConfiguration.TestSiteUrl);
                client.Dispose();

                return true;
            }
            catch (WebException webException) when (ServerExistsButConnectionClosed(webException))
            {
                _logger.Info("By checking test website connection was closed");

                return true;
            }
            catch (WebException)
            {
                return false;
            }
            catch (Exception e)
            {
                _logger.Error("Cannot reach Test Internet Website", e);

                return false;
            }
        }

        /// <summary>
        /// Returns true only for a ReceiveFailure whose inner IOException wraps a SocketException
        /// with error code 10054.
        /// </summary>
        private bool ServerExistsButConnectionClosed(WebException webException)
        {
            return webException.Status == WebExceptionStatus.ReceiveFailure
                   &&
                   webException.InnerException is IOException
                   &&
                   (webException.InnerException.InnerException as SocketException)?.ErrorCode == 10054;
        }
    }
}
