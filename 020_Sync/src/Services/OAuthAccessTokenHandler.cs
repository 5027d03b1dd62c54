/*
 * Holds the current OAuth access token in memory and hands it to async and synchronous callers.
 * When the token has expired, it asks the app process over IPC to renew it, then reads the new
 * token and expiry back from the user's database row. A valid token is returned straight from
 * memory, and results from this class always report Success = true.
 */
using System;
using System.Threading.Tasks;
using Common.DB.Models;
using Common.UserManagement;
using Core;
using Core.API;
using Core.DB;
using Core.OAuth;
using Sync.IPC;

namespace Sync.Services
{
    public class OAuthAccessTokenHandler : IOAuthAccessTokenHandler, IOAuthAccessTokenUpdater
    {
        /// <summary>
        /// Static, so every instance of this handler shares one lock over its own token property.
        /// </summary>
        protected static readonly object AccessTokenLock = new object();
        private readonly ISyncToAppCommunicator _syncToAppCommunicator;
        private readonly ITokenFactory _tokenFactory;
        private readonly IUserCache _userCache;
        private readonly IUserRepository _userRepository;

        public OAuthAccessTokenHandler(IUserCache userCache, IUserRepository userRepository,
            ITokenFactory tokenFactory, ISyncToAppCommunicator syncToAppCommunicator)
        {
            _userCache = userCache;
            _userRepository = userRepository;
            _tokenFactory = tokenFactory;
            _syncToAppCommunicator = syncToAppCommunicator;
        }

        /// <summary>
        /// Starts out expired, so the first request for a token always goes through a renewal and a
        /// database read.
        /// </summary>
        private AccessToken AccessToken { get; set; } = AccessToken.Expired;

        public async Task<TokenResult<AccessToken>> GetAccessToken()
        {
            lock (AccessTokenLock)
            {
                if (!AccessToken.IsExpired)
                {
                    return CreateTokenResult();
                }
            }

            // Renewal runs outside the lock and passes on the expiry of the token that was found
            // to be stale.
            return await RenewAccessToken(AccessToken.ExpirationDate);
        }

        public void SetAccessToken(AccessToken accessToken)
        {
            lock (AccessTokenLock)
            {
                AccessToken = accessToken;
            }
        }

        public Task<TokenResult<AccessToken>> RenewAccessToken(DateTime previousAccessTokenExpirationTime)
        {
            RenewAccessTokenInternal(previousAccessTokenExpirationTime);

            // Although the return type is a Task, the renewal runs synchronously before the
            // completed task is returned.
            return Task.FromResult(CreateTokenResult());
        }

        public string GetAccessTokenSync()
        {
            lock (AccessTokenLock)
            {
                if (!AccessToken.IsExpired)
                {
                    return AccessToken.Token;
                }
            }

            RenewAccessTokenInternal(AccessToken.ExpirationDate);
            return AccessToken.Token;
        }

        public void UpdateAccessTokenFromDatabase()
        {
            var currentUser = _userCache.GetCurrentUser();
            var userByAccountId = _userRepository.GetUserByAccountId(currentUser.Account);

            // Rebuilds the token from the stored token string and expiry as a Bearer token. The
            // user record is found through the cached current user's account.
            var newToken = _tokenFactory.CreateAccessToken(userByAccountId.AccessToken, OAuthTokenType.Bearer,
                userByAccountId.AccessTokenExpirationDate, "");
            SetAccessToken(newToken);
        }

        public void RenewAndUpdateAccessToken()
        {
            RenewAccessToken(AccessToken.ExpirationDate);
        }

        private void RenewAccessTokenInternal(DateTime previousAccessTokenExpirationTime)
        {
            _syncToAppCommunicator.RenewAccessToken(previousAccessTokenExpirationTime);
            UpdateAccessTokenFromDatabase();
        }

        private TokenResult<AccessToken> CreateTokenResult()
        {
            return new TokenResult<AccessToken>
            {
                Success = true,
                Model = AccessToken
            };
        }
    }
}
