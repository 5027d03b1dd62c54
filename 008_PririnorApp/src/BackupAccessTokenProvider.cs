/*
 * Supplies a separate access token for backup and restore, cached in one field that
 * GetAccessToken, RenewAccessToken and RevokeToken all share. GetAccessToken returns the cached
 * token while it is present and unexpired. Otherwise it renews the token by trading the main
 * session's refresh token from IOAuthService for a backup-scoped token through
 * GetBackupAccessToken. RevokeToken replaces the cached token with AccessToken.Expired.
 */
using System;
using Common.Logging;
using System.Collections.Generic;
using System.Threading.Tasks;
using App.Core;
using Core.API;
using Core.OAuth;


namespace Pririnor.App
{
  public class BackupAccessTokenProvider : IAccessTokenProvider, Core.OAuth.TokenRevokers.IBackupAccessTokenRevoker
  {
    private readonly ILogger _logger;
    private readonly IOAuthService _oAuthService;

    private readonly IOAuthApiService _oAuthApiService;

    private Core.API.AccessToken _accessToken;
    private readonly object _accessTokenLock = new object();


    public BackupAccessTokenProvider(ILogger logger, IOAuthService oAuthService, IOAuthApiService oAuthApiService)
    {
      _logger = logger;
      _oAuthService = oAuthService;
      _oAuthApiService = oAuthApiService;
    }

    public async Task<TokenResult<Core.API.AccessToken>> GetAccessToken()
    {
      // The lock covers only the check of the cached token and the renewal runs outside it, so two
      // callers that both find no valid token will each renew.
      lock (_accessTokenLock)
      {
        if (_accessToken != null && !_accessToken.IsExpired)
        {
          return new TokenResult<Core.API.AccessToken>()
          {
            Success = true,
            Model = _accessToken,
          };
        }
      }

      return await RenewAccessToken(DateTime.MinValue);
    }

    public async Task<TokenResult<Core.API.AccessToken>> RenewAccessToken(DateTime previousAccessTokenExpirationTime)
    {
      _logger.Info("RenewAccessToken for Backup&Restore");
      var result = new TokenResult<Core.API.AccessToken>();

      // The backup token comes from the main session's refresh token. If none is available, its
      // messages are copied, Success is never set and no network call is made.
      TokenResult<Core.API.RefreshToken> refreshTokenResult = _oAuthService.GetRefreshToken();
      if (!refreshTokenResult.Success)
      {
        result.Messages.AddRange(refreshTokenResult.Messages);
        return result;
      }

      Core.API.GetAccessTokenResponse responseAccessToken = await _oAuthApiService.ExecuteAsync<Core.API.GetAccessTokenResponse>(new GetBackupAccessToken(), refreshTokenResult.Model);

      result.Success = true;
      // The new token replaces the cache, so later GetAccessToken calls return it until it expires
      // or RevokeToken runs.
      _accessToken = new Core.API.AccessToken(responseAccessToken.Token, responseAccessToken.Type.ConverToOAuthTokenTypeEnum(), responseAccessToken.ExpiresAfterSeconds);
      result.Model = _accessToken;
      _logger.Debug("RenewAccessToken: AccessToken for Backup&Restore renewed");

      return result;
    }

    public void RevokeToken()
    {
      lock (_accessTokenLock)
      {
        _accessToken = Core.API.AccessToken.Expired;
      }
    }
  }
}
