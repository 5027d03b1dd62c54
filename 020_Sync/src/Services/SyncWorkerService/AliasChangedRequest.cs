/*
 * Probes the API by requesting metadata for the current user's home path. A successful call
 * returns false. A 404 raises a logout with an alias-changed reason and returns true. Other
 * exceptions, including WebExceptions that are not 404, reach the caller unchanged. The response
 * itself is only logged as present or absent; its content is not used.
 */
using Common.Logging;
using Common.UserManagement;
using Core.API;
using Core.Services;
using System.Net;
using System.Threading.Tasks;

namespace Sync.Services.SyncWorkerService;

public class AliasChangedRequest(
    IApiService apiService,
    IUserCache userCache,
    IWebExceptionAnalyzer webExceptionAnalyzer,
    IApiServiceEventManager apiServiceEventManager,
    ILogger logger)
    : IAliasChangedRequest
{
    private readonly IApiService _apiService = apiService;
    private readonly IApiServiceEventManager _apiServiceEventManager = apiServiceEventManager;
    private readonly ILogger _logger = logger;
    private readonly IUserCache _userCache = userCache;
    private readonly IWebExceptionAnalyzer _webExceptionAnalyzer = webExceptionAnalyzer;

    public async Task<bool> Execute()
    {
        try
        {
            // The boolean result of TryGetCurrentUser is not checked; user.Home is read directly
            // on the next line.
            _userCache.TryGetCurrentUser(out var user);
            var response = await _apiService.ExecuteWithAccessTokenAsync(new GetMetadata(string.Empty, user.Home));
            _logger.Info($@" Ping api successful: {response != null}");
            //ping api
            return false;
        }
        catch (WebException webException)
            when (_webExceptionAnalyzer.IsNotFound404(webException))
        {
            _apiServiceEventManager.RaiseLogout(@"Api responded Not Found (404): Alias changed");
            // True is returned only on this 404 path, after the logout has been raised.
            return true;
        }
    }
}
