/*
 * Converts OAuth token types to and from their exact string names, throwing ArgumentException for
 * anything else.
 */
using System;

namespace Core.API
{
    public static class OAuthTokenTypeExtensions
    {
        public static string ConvertToString(this OAuthTokenType value)
        {
            switch (value)
            {
                case OAuthTokenType.Bearer:
                    return "Bearer";
                case OAuthTokenType.JSession:
                    return "JSession";
                // OAuthTokenType.None, the type of the Expired tokens, ends up here and throws.
                default:
                    throw new ArgumentException("Unknown value for OAuthTokenType");
            }
        }

        public static OAuthTokenType ConverToOAuthTokenTypeEnum(this string value)
        {
            switch (value)
            {
                // Case-sensitive: "bearer" is rejected.
                case "Bearer":
                    return OAuthTokenType.Bearer;
                case "JSession":
                    return OAuthTokenType.JSession;
                default:
                    throw new ArgumentException("Unknown value for OAuthTokenType");
            }
        }
    }
}
