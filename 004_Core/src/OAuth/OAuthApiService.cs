using Common.IoC;
using Core.API;

namespace Core.OAuth;

/// <summary>
/// Runs an API method once, with the given token or else the stored access token, within the
/// timeout of its verb. Unlike ApiService it neither renews a token nor retries.
/// </summary>
public class OAuthApiService : IOAuthApiService
{
    private readonly IOAuthApiTimeoutProvider _timeoutProvider;
    private readonly IApiServiceMethodExecutor _methodExecutor;

    public OAuthApiService(IOAuthApiTimeoutProvider timeoutProvider, IApiServiceMethodExecutor methodExecutor)
    {
        _timeoutProvider = timeoutProvider;
        _methodExecutor = methodExecutor;
    }

    public async Task<T> ExecuteAsync<T>(BaseMethod<T> apiMethod, BaseToken token = null)
    {
        // The handler is looked up at call time: it is the OAuth service that itself calls here.
        apiMethod.Token = token ?? (await IoCContainer.Resolve<IOAuthAccessTokenHandler>().GetAccessToken()).Model;
        return await _methodExecutor.ExecuteWithTimeout(apiMethod, _timeoutProvider.TimeoutInMillisecondsOf(apiMethod));
    }
}
