/*
 * Supplies OAuth access tokens asynchronously, each wrapped in a TokenResult. Renewal takes the
 * expiry time of the previous token.
 */
using System;
using System.Threading.Tasks;
using Common.Infrastructure;
using Core.API;

namespace Core.OAuth
{
    [NoIocRegistrationRequired]
    public interface IAccessTokenProvider
    {
        Task<TokenResult<AccessToken>> GetAccessToken();

        Task<TokenResult<AccessToken>> RenewAccessToken(DateTime previousAccessTokenExpirationTime);
    }
}
