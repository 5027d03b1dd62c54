using Core.API;

namespace Core.OAuth;

/// <summary>
/// Gives the sync ApiService the access token the process's token handler holds.
/// </summary>
public class SyncAccessTokenProvider : IAccessTokenProvider
{
    private readonly IOAuthAccessTokenHandler _accessTokenHandler;

    public SyncAccessTokenProvider(IOAuthAccessTokenHandler accessTokenHandler)
    {
        _accessTokenHandler = accessTokenHandler;
    }

    public Task<TokenResult<AccessToken>> GetAccessToken() => _accessTokenHandler.GetAccessToken();

    public Task<TokenResult<AccessToken>> RenewAccessToken(DateTime previousAccessTokenExpirationTime) =>
        _accessTokenHandler.RenewAccessToken(previousAccessTokenExpirationTime);
}
