/*
 * Tests the access token rules and how ApiService handles failures against LocalApi, with a Tokens
 * fake in place of the token provider. A 401 leads to one renewal from the old token's expiry and
 * one retry. A 507, a second 401 and a refused renewal each reach the caller differently, and only
 * the refused renewal raises a logout. Further tests cover the executor's timeout and the OAuth
 * service sending the token it is handed.
 */
using System.Net;
using Common.Adapter;
using Common.Logging;
using Core.API;
using Core.Logging;
using Core.OAuth;
using Core.Services;
using Pririnor.Tests.Common;
using Xunit;

namespace Pririnor.Tests.Core;

[Collection("IoCContainer")]
public class TokenTests
{
    /// <summary>
    /// The header the server expects: Bearer followed by the token text in Base64.
    /// </summary>
    private static string Auth(string token) => "Bearer " + Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(token));

    /// <summary>
    /// Hands out "old" until a renewal, then "new"; renewals can be made to fail.
    /// </summary>
    private sealed class Tokens : IAccessTokenProvider
    {
        public AccessToken Current = new("old", OAuthTokenType.Bearer, 3600);
        public List<DateTime> RenewedFrom { get; } = [];
        public Exception RenewFailure;

        /// <summary>
        /// Always succeeds with the current token, which is old until RenewAccessToken replaces it.
        /// </summary>
        public Task<TokenResult<AccessToken>> GetAccessToken() => Task.FromResult(new TokenResult<AccessToken> { Success = true, Model = Current });

        /// <summary>
        /// Records the expiry it was asked to renew from, then either throws the set failure or
        /// switches to new.
        /// </summary>
        public Task<TokenResult<AccessToken>> RenewAccessToken(DateTime previous)
        {
            RenewedFrom.Add(previous);
            if (RenewFailure != null) throw RenewFailure;
            Current = new AccessToken("new", OAuthTokenType.Bearer, 3600);
            return Task.FromResult(new TokenResult<AccessToken> { Success = true, Model = Current });
        }
    }

    private static (ApiService Service, List<string> Logouts) NewApiService(Tokens tokens)
    {
        var logouts = new List<string>();
        // Logout reasons raised by the service are collected, so tests can check whether a logout
        // happened and why.
        var events = Fake.Of<IApiServiceEventManager>(new Dictionary<string, object> { ["RaiseLogout"] = (Action<string>)logouts.Add });
        var service = new ApiService(Fake.Of<ILogger>(), tokens, new WebExceptionAnalyzer(), events, new ApiServiceConfig(),
            new ApiServiceMethodExecutor(new TaskAdapter(), new EmptyPerformanceLogger()));
        return (service, logouts);
    }

    [Fact]
    public void Tokens_count_as_expired_ten_minutes_early()
    {
        // A 3600-second token expires ten minutes early, about 3000 seconds from now, and the
        // range leaves room for time spent running. A 600-second token is therefore expired at
        // once.
        var token = new AccessToken("t", OAuthTokenType.Bearer, 3600);
        Assert.InRange((token.ExpirationDate - DateTime.Now).TotalSeconds, 2990, 3000);
        Assert.False(token.IsExpired);
        Assert.True(new AccessToken("t", OAuthTokenType.Bearer, 600).IsExpired);
        Assert.True(AccessToken.Expired.IsExpired);
        Assert.True(RefreshToken.Expired.IsExpired);
        // Equality tolerates a 5 millisecond difference in expiry but not a different token text.
        Assert.True(token.Equals(new AccessToken("t", OAuthTokenType.Bearer, token.ExpirationDate.AddMilliseconds(5))));
        Assert.False(token.Equals(new AccessToken("u", OAuthTokenType.Bearer, token.ExpirationDate)));
    }

    [Fact]
    public async Task A_401_renews_the_token_from_its_expiry_and_retries_once_with_the_new_one()
    {
        using var api = new LocalApi();
        // Only a request with the new token succeeds; one with the old token gets 401.
        api.Reply = r => r.Authorization == Auth("new") ? (200, """{"account":"a1"}""") : (401, "");
        var tokens = new Tokens();
        var oldExpiry = tokens.Current.ExpirationDate;
        var (service, logouts) = NewApiService(tokens);

        var user = await service.ExecuteWithAccessTokenAsync(new GetUserInfo());

        Assert.Equal("a1", user.Account);
        Assert.Equal([oldExpiry], tokens.RenewedFrom);
        // Exactly two requests were sent: the first with the old token, the retry with the renewed
        // one.
        Assert.Equal([Auth("old"), Auth("new")], api.Requests.Select(r => r.Authorization));
        Assert.Empty(logouts);
    }

    [Fact]
    public async Task Failures_of_a_call_reach_the_caller_as_the_service_defines()
    {
        using var api = new LocalApi();
        var tokens = new Tokens();
        var (service, logouts) = NewApiService(tokens);

        // A full storage turns into its own exception.
        api.Reply = _ => (507, "");
        await Assert.ThrowsAsync<InsufficientStorageException>(() => service.ExecuteWithAccessTokenAsync(new GetUserInfo()));

        // A second 401 after the renewal is final, but logs nobody out.
        api.Reply = _ => (401, "");
        await Assert.ThrowsAsync<WebException>(() => service.ExecuteWithAccessTokenAsync(new GetUserInfo()));
        Assert.Empty(logouts);

        // A renewal the server refuses logs the user out.
        tokens.RenewFailure = new ApiException { ApiError = ApiErrorState.NotAuthorized };
        // RenewAccessToken now throws before replacing the token, so the ApiException leaves the
        // service and the reason Token expiration is raised once.
        await Assert.ThrowsAsync<ApiException>(() => service.ExecuteWithAccessTokenAsync(new GetUserInfo()));
        Assert.Equal(["Token expiration"], logouts);
    }

    [Fact]
    public async Task A_call_that_outlasts_its_timeout_is_given_up()
    {
        var executor = new ApiServiceMethodExecutor(new TaskAdapter(), new EmptyPerformanceLogger());
        // A task that never completes, so only the timeout can end the wait.
        var never = new TaskCompletionSource<int>().Task;

        var exception = await Assert.ThrowsAsync<TimeoutException>(() => executor.ExecuteWithTimeout(never, 50));
        Assert.Contains("50ms", exception.Message);
        // A task that has already finished returns its value within the limit.
        Assert.Equal(7, await executor.ExecuteWithTimeout(Task.FromResult(7), 50));
    }

    [Fact]
    public async Task The_oauth_service_sends_the_token_it_is_given()
    {
        using var api = new LocalApi();
        api.Reply = _ => (200, """{"account":"a1"}""");
        var service = new OAuthApiService(new OAuthApiTimeoutProvider(), new ApiServiceMethodExecutor(new TaskAdapter(), new EmptyPerformanceLogger()));

        // The given refresh token, not one from a provider, appears in the Authorization header.
        await service.ExecuteAsync(new GetUserInfo(), new RefreshToken("r", OAuthTokenType.Bearer, 3600));

        Assert.Equal(Auth("r"), api.Requests.Single().Authorization);
    }
}
