/*
 * Holds one OAuth access token and refresh token in static properties shared by every instance,
 * leaving the actual token requests, authorization and revocation to subclasses. GetAccessToken
 * returns the cached token while it is unexpired and otherwise goes through RenewAccessToken,
 * where a semaphore and an expiration-date comparison stop concurrent callers from renewing twice.
 * Access token writes happen under AccessTokenLock and are mirrored to the current user's database
 * record. IsAuthenticationRequired builds on GetAccessToken to decide whether a login is needed.
 */
using System;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using App.Core.Services;
using Common.Enumerations.Helper;
using Common.Logging;
using Core.API;
using Core.OAuth;

namespace App.Core
{
    public abstract class OAuthBaseService : IOAuthService, IOAuthAccessTokenHandler
    {
        protected readonly ILogger Log;
        private readonly IUserFromDatabaseService _userFromDatabaseService;
        private readonly SemaphoreSlim _renewAccessTokenSemaphore = new SemaphoreSlim(1, 1); //ensures only one httpcall at an time
        /// <summary>
        /// Static, so every instance reads and replaces the same token; writes go through
        /// SetAccessToken or ResetTokens under AccessTokenLock.
        /// </summary>
        protected static AccessToken AccessToken { get; private set; }
        protected static RefreshToken RefreshToken { get; set; }
        protected static readonly object AccessTokenLock = new object();

        protected OAuthBaseService(ILogger logger, IUserFromDatabaseService userFromDatabaseService)
        {
            Log = logger;
            _userFromDatabaseService = userFromDatabaseService;
            // Each construction resets the shared tokens to expired, so any token set earlier is
            // dropped until SetAccessToken or a renewal supplies a new one.
            AccessToken = AccessToken.Expired;
            RefreshToken = RefreshToken.Expired;
        }

        public void SetAccessToken(AccessToken token)
        {
            lock(AccessTokenLock)
            {
                AccessToken = token;
                // Persisted inside the lock so the in-memory and database copies change together;
                // EnsureTokenIsSetInUserDb repairs them if they drift apart.
                _userFromDatabaseService.UpdateAccessTokenOnCurrentUser(AccessToken.Token, AccessToken.ExpirationDate);
            }
        }
        
        public void SetRefreshToken(string refreshToken)
        {
            // Wraps the raw string into a RefreshToken and stores it through the overload below.
            SetRefreshToken(new RefreshToken(refreshToken, default(OAuthTokenType), int.MaxValue, ""));
        }

        public void SetRefreshToken(RefreshToken refreshToken)
        {
            RefreshToken = refreshToken;
        }

        public TokenResult<RefreshToken> GetRefreshToken()
        {
            Log.Info("Get Refresh Token");

            var result = new TokenResult<RefreshToken>();
            
            if(RefreshToken.IsExpired)
            {
                Log.Info("RefreshToken is expired!");
                // Success is not set on this path, and the added message tells the caller why no
                // token was returned.
                result.Messages.Add("_refreshToken expired");
                return result;
            }

            result.Success = true;
            result.Model = RefreshToken;
            return result;
        }

        public async Task<TokenResult<AccessToken>> GetAccessToken()
        {
            lock (AccessTokenLock)
            {
                if(AccessToken.IsExpired == false)
                {
                    return new TokenResult<AccessToken>
                       {
                           Success = true,
                           Model = AccessToken
                       };
                }
            }

            // The expiration date seen here is passed on so RenewAccessToken can tell whether
            // another caller replaced the token meanwhile; if it read 10:00 and the token now
            // expires at 11:00, no new request is made.
            return await RenewAccessToken(AccessToken.ExpirationDate);
        }

        public async Task<TokenResult<AccessToken>> RenewAccessToken(DateTime previousAccessTokenExpirationTime)
        {
            // Waits at most 10 seconds; on timeout acquired is false and the renewal still
            // proceeds without holding the semaphore, which is why the finally block releases only
            // when acquired.
            var acquired = await _renewAccessTokenSemaphore.WaitAsync(TimeSpan.FromSeconds(10));
            try
            {
                if (!previousAccessTokenExpirationTime.Equals(AccessToken.ExpirationDate))
                {
                    //other thread already did the job (don't use isExpired because token could be also refreshed by other processes --> result of job synchronization)
                    EnsureTokenIsSetInUserDb(AccessToken);
                    return new TokenResult<AccessToken>
                    {
                        Success = true,
                        Model = AccessToken
                    };
                }
            
                // Reached only when the token is unchanged since the caller saw it expire; the
                // subclass performs the actual renewal request.
                return await RenewAccessTokenInternal();
            }
            finally
            {
                if (acquired)
                {
                    _renewAccessTokenSemaphore.Release();
                }
            }
        }
        
        public async Task<bool> IsAuthenticationRequired()
        {
            try
            {
                Log.Info("Get access token");
                var accessTokenResult = await GetAccessToken();
                Log.Debug("AccessToken: " + accessTokenResult.Model);
                // A failed token result means a login is needed.
                return accessTokenResult.Success == false;
            }
            catch (WebException)
            {
                // A transport failure is not taken as a reason to log in again; exceptions other
                // than these two propagate to the caller.
                return false;
            }
            // Note: refresh token validity always is checked by call to GetAccessToken !
            catch (ApiException ex) when (IsNotAuthorized(ex))
            {
                Log.Warn("Invalid Refresh Token (Http 400)");
                return true; // access forbidden = missing login
            }
        }

        private void EnsureTokenIsSetInUserDb(AccessToken accessToken)
        {
            lock (AccessTokenLock)
            {
                // Nothing to write when the database already holds a valid copy of the given
                // token.
                if (_userFromDatabaseService.IsValidAccessTokenOnCurrentUser(accessToken))
                {
                    return;
                }

                Log.Warn("In-Memory and DB token out of sync.");
                _userFromDatabaseService.UpdateAccessTokenOnCurrentUser(AccessToken.Token, AccessToken.ExpirationDate);
            }
        }

        public abstract void RevokeTokens();
        public abstract Task Authorize(string oAuthCode);
        protected abstract Task<TokenResult<AccessToken>> RenewAccessTokenInternal();

        private static bool IsNotAuthorized(ApiException apiException)
        {
            return apiException.ApiError == ApiErrorState.NotAuthorized;
        }

        public string GetAccessTokenSync()
        {
            // Returns the cached token string without checking expiry or renewing, and null when
            // no token object is set.
            return AccessToken?.Token;
        }

        protected void ResetTokens()
        {
            // Only the access token is swapped under the lock, matching SetAccessToken; the
            // refresh token is assigned without it, as in SetRefreshToken.
            lock(AccessTokenLock)
                AccessToken = AccessToken.Expired;
            RefreshToken = RefreshToken.Expired;
        }

        protected bool IsNotAuthorized(WebException ex)
        {
            // Response is null when no HTTP response arrived, and that case is not counted as
            // unauthorized.
            var response = (HttpWebResponse) ex.Response;
            // Status 401, 400 and 404 all count as not authorized.
            return response != null && response.StatusCode.In(HttpStatusCode.Unauthorized, HttpStatusCode.BadRequest, HttpStatusCode.NotFound);
        }
    }
}
