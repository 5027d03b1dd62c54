/*
 * Refresh tokens whose expiry, given in seconds, is brought forward by ten minutes, just like
 * access tokens.
 */
using System;

namespace Core.API;

public class RefreshToken : BaseToken
{
    public RefreshToken(string token, OAuthTokenType type, int expiresAfterSeconds, string idToken = "") :
        base(token, type, expiresAfterSeconds - (int)TimeSpan.FromMinutes(10).TotalSeconds, idToken)
    {
    }

    public static readonly RefreshToken Expired = new RefreshToken("", OAuthTokenType.None, -1);
}
