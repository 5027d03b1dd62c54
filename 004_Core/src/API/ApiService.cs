/*
 * Runs a BaseMethod against the API with a current access token, a configured timeout and one
 * retry after renewing the token. ExecuteWithAccessTokenAsync goes through ExecuteAction, which
 * fetches a token from the provider, stores it on the method and runs the method through the
 * executor. A 401 on the first attempt is swallowed, the token is renewed and ExecuteAction runs
 * once more. An ApiException with NotAuthorized, or a 400 during renewal, raises a logout event. A
 * 507 becomes InsufficientStorageException, and a trust failure raises an untrusted-SSL event
 * before it is rethrown.
 */
using System;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Common.Logging;
using Core.BackupAndRestore;
using Core.OAuth;
using Core.Services;

namespace Core.API
{
    public class ApiService : IApiService, IBaseApiService, IBackupApiService
    {
        private readonly ILogger _logger;
        private readonly IAccessTokenProvider _accessTokenProvider;
        private readonly IWebExceptionAnalyzer _webExceptionAnalyzer;
        private readonly IApiServiceEventManager _apiServiceEventManager;
        private readonly IApiServiceConfig _apiServiceConfig;
        private readonly IApiServiceMethodExecutor _apiServiceMethodExecutor;

        public ApiService(ILogger logger,
            IAccessTokenProvider accessTokenProvider,
            IWebExceptionAnalyzer webExceptionAnalyzer,
            IApiServiceEventManager apiServiceEventManager,
            IApiServiceConfig apiServiceConfig,
            IApiServiceMethodExecutor apiServiceMethodExecutor)
        {
            _logger = logger;
            _accessTokenProvider = accessTokenProvider;
            _webExceptionAnalyzer = webExceptionAnalyzer;
            _apiServiceEventManager = apiServiceEventManager;
            _apiServiceConfig = apiServiceConfig;
            _apiServiceMethodExecutor = apiServiceMethodExecutor;
        }

        /// <summary>
        /// Shared entry point for all three interfaces. The caller gets the result, or an exception
        /// when the error is not a 401, when renewal fails or when the second attempt fails.
        /// </summary>
        public Task<T> ExecuteWithAccessTokenAsync<T>(BaseMethod<T> apiMethod) => ExecuteWithAccessTokenAsyncInternal(apiMethod);

        /// <summary>
        /// Each of the four Contains helpers has the analyzer extract the WebException from the
        /// thrown exception and test one status. They serve as exception filters, so they run while
        /// the catch clauses are tried in order.
        /// </summary>
        private bool ContainsUnauthorizedWebException(Exception exception)
        {
            var webException = _webExceptionAnalyzer.ExtractWebException(exception);

            return _webExceptionAnalyzer.IsUnauthorized401(webException);
        }

        private bool ContainsInsufficientWebException(Exception exception)
        {
            var webException = _webExceptionAnalyzer.ExtractWebException(exception);

            return _webExceptionAnalyzer.IsInsufficientStorage507(webException);
        }

        private bool ContainsBadRequestWebException(Exception exception)
        {
            var webException = _webExceptionAnalyzer.ExtractWebException(exception);

            return _webExceptionAnalyzer.IsBadRequest400(webException);
        }

        private bool ContainsTrustFailureWebException(Exception exception)
        {
            var webException = _webExceptionAnalyzer.ExtractWebException(exception);
            return _webExceptionAnalyzer.HasTrustFailureStatus(webException);
        }

        private async Task<T> ExecuteWithAccessTokenAsyncInternal<T>(BaseMethod<T> apiMethod)
        {
            try
            {
                return await ExecuteAction(apiMethod);
            }
            catch (ApiException e) when (e.ApiError == ApiErrorState.NotAuthorized)
            {
                _logger.Info("RaiseLogoutOnTokenExpiration", null);
                _apiServiceEventManager.RaiseLogout("Token expiration");
                // The exception is rethrown after the logout event, so no renewal or retry happens
                // for this case.
                throw;
            }
            catch (Exception e) when (ContainsInsufficientWebException(e))
            {
                // The original exception is not passed on as an inner exception, so callers see
                // only InsufficientStorageException.
                throw new InsufficientStorageException();
            }
            catch (Exception e) when (ContainsUnauthorizedWebException(e))
            {
                // This catch does not rethrow, so control falls through to the renewal and second
                // attempt below; it is the only path that reaches them.
                _logger.Error("First try for {0} has failed with 401. Try Again", apiMethod, e);
            }
            catch (Exception)
            {
                _logger.Error($"Failed to ExecuteWithAccessTokenAsyncHelper for {apiMethod}.", null);
                throw;
            }

            // apiMethod.Token still holds the token that AssignAccessToken set for the failed
            // attempt, so its expiration date is what the renewal is given.
            await TryRenewAccessToken(apiMethod);
            return await SecondTryAfter401(apiMethod);
        }

        private async Task TryRenewAccessToken<T>(BaseMethod<T> apiMethod)
        {
            try
            {
                await _accessTokenProvider.RenewAccessToken(apiMethod.Token.ExpirationDate);
            }
            catch (ApiException e) when (e.ApiError == ApiErrorState.NotAuthorized)
            {
                _logger.Info("RaiseLogoutOnTokenExpiration", null);
                _apiServiceEventManager.RaiseLogout("Token expiration");
                throw;
            }
            catch (Exception e) when (ContainsBadRequestWebException(e))
            {
                // A 400 from the renewal call is treated like NotAuthorized: the logout event is
                // raised, then the exception is rethrown.
                _logger.Info("RaiseLogoutOnTokenExpiration", null);
                _apiServiceEventManager.RaiseLogout("Token expiration");
                throw;
            }
            catch (Exception e)
            {
                _logger.Error("Failed to RenewAccessToken for {0}", apiMethod, e);
                throw;
            }
        }

        private async Task<T> SecondTryAfter401<T>(BaseMethod<T> apiMethod)
        {
            try
            {
                // ExecuteAction asks the provider for a token again, so this attempt uses whatever
                // the provider returns after the renewal.
                return await ExecuteAction(apiMethod);
            }
            catch (Exception e) when (ContainsInsufficientWebException(e))
            {
                throw new InsufficientStorageException();
            }
            catch (Exception e) when (ContainsUnauthorizedWebException(e))
            {
                _logger.Error(
                    "Second try for {0} has failed with unauthorized -> Logout.", apiMethod, e);
                // A second 401 is rethrown with no further renewal, and this method raises no
                // logout event itself.
                throw;
            }
            catch (Exception e)
            {
                _logger.Error("Second try for {0} has failed.", apiMethod, e);
                throw;
            }
        }

        private async Task<T> ExecuteAction<T>(BaseMethod<T> apiMethod)
        {
            // A token is fetched on every call, so the retry also gets a fresh assignment rather
            // than reusing the one from the first attempt.
            await AssignAccessToken(apiMethod);

            try
            {
                // The timeout comes from the config, 180000 ms in ApiServiceConfig.
                return await _apiServiceMethodExecutor.ExecuteWithTimeout(apiMethod, _apiServiceConfig.TimeoutInMilliseconds);
            }
            catch (Exception e) when (ContainsTrustFailureWebException(e))
            {
                _logger.Info("SSL certificate is untrusted!", null);
                _apiServiceEventManager.RaiseSslUntrustedError();
                // After the event, the rethrown exception still passes through the catch clauses
                // of the calling method.
                throw;
            }
        }

        private async Task AssignAccessToken<T>(BaseMethod<T> apiMethod)
        {
            try
            {
                apiMethod.Token = await GetAccessToken();
            }
            catch (Exception e)
            {
                _logger.Error("ExecuteWithAccessTokenAsync -> Get access token failed.", e);
                throw;
            }
        }

        private async Task<AccessToken> GetAccessToken()
        {
            var tokenResult = await _accessTokenProvider.GetAccessToken();
            if (tokenResult.Success)
            {
                return tokenResult.Model;
            }

            _logger.Error($"{nameof(ExecuteWithAccessTokenAsync)} -> Get access token failed: {tokenResult.Messages.FirstOrDefault()}", null);
            // A failed token result becomes a WebException, which AssignAccessToken logs and
            // rethrows through ExecuteAction.
            throw new WebException("Get access token failed");
        }
    }
}
