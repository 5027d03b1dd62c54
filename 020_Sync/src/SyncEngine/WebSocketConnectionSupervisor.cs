/*
 * Asks the internet connection service whether the API is reachable, passing along the web request
 * adapter's default proxy and the caller's token.
 */
using System.Threading;
using System.Threading.Tasks;
using Common.Adapter.WebRequest;
using Core.Services;

namespace Sync.SyncEngine;

public class WebSocketConnectionSupervisor : IWebSocketConnectionSupervisor
{
    private readonly IInternetConnectionService _internetConnectionService;
    private readonly IWebRequest _webRequest;

    public WebSocketConnectionSupervisor(IInternetConnectionService internetConnectionService,
        IWebRequest webRequest)
    {
        _internetConnectionService = internetConnectionService;
        _webRequest = webRequest;
    }

    /// <summary>
    /// Returns the service's task directly, so both the result and the cancellation behaviour come
    /// from that service.
    /// </summary>
    public Task<bool> IsApiAvailable(CancellationToken cancellationToken)
    {
        return _internetConnectionService.IsApiAvailable(_webRequest.DefaultWebProxy, cancellationToken);
    }
}
