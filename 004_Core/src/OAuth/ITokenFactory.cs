/*
 * Creates AccessToken objects from a token string and type. The expiry is given either as a number
 * of seconds or as an absolute DateTime, and idToken defaults to an empty string.
 */
using System;
using Core.API;

namespace Core.OAuth
{
    public interface ITokenFactory
    {
        AccessToken CreateAccessToken(string token, OAuthTokenType type,
            int expiresAfterSeconds, string idToken = "");

        AccessToken CreateAccessToken(string token, OAuthTokenType type, 
            DateTime expirationDate, string idToken = "");
    }
}
