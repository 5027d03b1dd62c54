using System;
using System.Threading.Tasks;
using Core.API;

namespace Core.OAuth
{
    public interface IOAuthAccessTokenHandler
    {
        /// <summary>
        /// TokenResult.Error() - Token is corrupt or deleted or token or token type  is (null)
        /// TokenResult.Success(token) - BaseToken exists, but it is (not yet) valid
        /// </summary>
        Task<TokenResult<AccessToken>> GetAccessToken();
        
        /// <summary>
        /// Stores the given token, which later GetAccessToken calls then return.
        /// </summary>
        void SetAccessToken(AccessToken accessToken);

        Task<TokenResult<AccessToken>> RenewAccessToken(DateTime previousAccessTokenExpirationTime);
        
        /// <summary>
        /// Blocking form that returns the token as a string.
        /// </summary>
        string GetAccessTokenSync();
    }
}
