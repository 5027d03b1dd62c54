/*
 * Manages the main OAuth session on top of the tokens stored by OAuthBaseService. Authorize trades
 * a login code for the first token pair, and RenewAccessTokenInternal trades the stored refresh
 * token for a new pair. RevokeTokens asks the server to revoke the refresh token, then clears
 * local state. New tokens are always saved through SetAccessToken and SetRefreshToken.
 */
using System;
using App.Core.Services;
using Common.Logging;
using System.Threading.Tasks;
using App.Core;
using Core.OAuth;
using Common.Exceptions;
using System.Net;
using System.Collections.Generic;
using Core;
using Core.API;
using Core.Services;

namespace Pririnor.App
{
  public class OAuthService : OAuthBaseService
  {
    private readonly IOAuthApiService _oAuthApiService;
    private readonly IInternetConnectionService _internetConnectionService;
    private readonly ITokenFactory _tokenFactory;

    public OAuthService(ILogger logger, IOAuthApiService oAuthApiService, IInternetConnectionService internetConnectionService, ITokenFactory tokenFactory, IUserFromDatabaseService userFromDatabaseService) : base(logger, userFromDatabaseService)
    {
      _oAuthApiService = oAuthApiService;
      _internetConnectionService = internetConnectionService;
      _tokenFactory = tokenFactory;
    }

    public override void RevokeTokens()
    {
      try
      {
        // Revocation on the server is tried only when online and when a non-blank refresh token
        // exists. Any exception is logged, and ResetTokens below still runs, so local tokens are
        // cleared even when revoking fails.
        if (_internetConnectionService.CanConnectToInternet() && !string.IsNullOrWhiteSpace(RefreshToken.ToString()))
        {
          _oAuthApiService.ExecuteAsync<bool>(new RevokeRefreshToken(RefreshToken.ToString()), AccessToken); // Token needs to be passed because we need to authenticate if off service
        }
      }
      catch (Exception ex)
      {
        Log.Error("Failed to revoke refreshToken", ex);
      }

      ResetTokens();
    }

    public override async Task Authorize(string oAuthCode)
    {
      try
      {
        // No token is passed because the authorization code itself is the credential for this
        // request.
        GetRefreshTokenResponse response = await _oAuthApiService.ExecuteAsync<GetRefreshTokenResponse>(new GetRefreshToken(oAuthCode), null);

        SetAccessToken(_tokenFactory.CreateAccessToken(response.AccessToken, response.Type.ConverToOAuthTokenTypeEnum(), response.ExpiresAfterSeconds, ""));
        SetRefreshToken(response.RefreshToken);
      }
      catch (Exception ex)
      {
        // Any failure, including a response that breaks token creation, reaches the caller as
        // LoginFailedException with the original exception as the inner exception.
        throw new LoginFailedException("Get refresh token failed", ex);
      }
    }

    protected override async Task<TokenResult<Core.API.AccessToken>> RenewAccessTokenInternal()
    {
      Log.Info("Start RenewAccessToken");
      var result = new TokenResult<Core.API.AccessToken>();

      TokenResult<Core.API.RefreshToken> refreshTokenResult = GetRefreshToken();
      if (!refreshTokenResult.Success)
      {
        result.Messages.AddRange(refreshTokenResult.Messages);
        return result;
      }
      else
      {
        Log.Info("Start GetAccessToken");
        Core.API.GetAccessTokenResponse responseAccessToken;
        try
        {
          responseAccessToken = await _oAuthApiService.ExecuteAsync<Core.API.GetAccessTokenResponse>(new GetAccessToken(), refreshTokenResult.Model);
        }
        catch (WebException webException) when (IsNotAuthorized(webException))
        {
          // Only a WebException accepted by IsNotAuthorized lands here. The stored tokens are
          // dropped and the caller receives ApiException with SecondFactorRequired; other
          // WebExceptions propagate unchanged.
          ResetTokens();
          throw new ApiException()
                {
                  ApiError = ApiErrorState.SecondFactorRequired,
                };
        }
        Log.Info("End GetAccessToken");
        result.Success = true;
        SetAccessToken(_tokenFactory.CreateAccessToken(responseAccessToken.Token, responseAccessToken.Type.ConverToOAuthTokenTypeEnum(), responseAccessToken.ExpiresAfterSeconds, ""));
        // The response's refresh token replaces the stored one, so the next renewal uses the
        // newest token.
        SetRefreshToken(responseAccessToken.RefreshToken);
        result.Model = AccessToken;
        Log.Debug("AccessToken renewed");
      }

      Log.Info("End RenewAccessToken");
      return result;
    }
  }
}
