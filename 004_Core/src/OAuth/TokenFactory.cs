/*
 * Builds AccessToken values from a token, its type and either a lifetime in seconds or an expiry
 * date, plus an optional ID token.
 */
using Core.API;

namespace Core.OAuth;

public class TokenFactory : ITokenFactory
{
    public AccessToken CreateAccessToken(string token, OAuthTokenType type, int expiresAfterSeconds, string idToken = "") =>
        new(token, type, expiresAfterSeconds, idToken);

    public AccessToken CreateAccessToken(string token, OAuthTokenType type, DateTime expirationDate, string idToken = "") =>
        new(token, type, expirationDate, idToken);
}
