/*
 * Builds access tokens whose expiry, when given as seconds, is brought forward by ten minutes.
 */
using System;

namespace Core.API;

public class AccessToken : BaseToken
{
    /// <summary>
    /// The lifetime is shortened by 600 seconds, so a server value of 3600 gives an ExpirationDate
    /// 3000 seconds from now.
    /// </summary>
    public AccessToken(string token, OAuthTokenType type, int expiresAfterSeconds, string idToken = "") :
        base(token, type, expiresAfterSeconds - (int)TimeSpan.FromMinutes(10).TotalSeconds, idToken)
    {
    }

    public AccessToken(string token, OAuthTokenType type, DateTime expirationDate, string idToken = "") :
        base(token, type, expirationDate, idToken)
    {
    }
    
    /// <summary>
    /// Built with -1 seconds, which becomes -601, so IsExpired is already true when the instance is
    /// created.
    /// </summary>
    public static readonly AccessToken Expired = new AccessToken("", OAuthTokenType.None, -1);
}
