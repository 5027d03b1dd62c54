using System;
using System.Threading.Tasks;
using Core.API;

namespace App.Core
{
    /// <summary>
    /// Holds the user's OAuth tokens: signs in with an authorization code, hands out and renews
    /// the access token, and revokes both tokens.
    /// </summary>
    public interface IOAuthService
    {
        Task Authorize(string oAuthCode);
        Task<bool> IsAuthenticationRequired();
        void SetRefreshToken(string refreshToken);
        TokenResult<RefreshToken> GetRefreshToken();
        Task<TokenResult<AccessToken>> GetAccessToken();
        Task<TokenResult<AccessToken>> RenewAccessToken(DateTime previousAccessTokenExpirationTime);
        void RevokeTokens();
    }
}
