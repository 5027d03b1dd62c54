/*
 * Converts OAuth grant types to and from the strings used on the wire.
 */
using System;

namespace Core.API
{
    public static class OAuthGrantTypeExtensions
    {
        public static string ConvertToString(this OAuthGrantType value)
        {
            switch (value)
            {
                case OAuthGrantType.AuthorizationCode:
                    return "authorization_code";
                case OAuthGrantType.RefreshToken:
                    return "refresh_token";
                case OAuthGrantType.IdToken:
                    return "id_token";
                // Any enum value without a case here throws, so a new grant type needs its string
                // added.
                default:
                    throw new ArgumentException("Unknown value for FenbeNixOAuthGrantType");
            }
        }

        /// <summary>
        /// Matching is exact and case-sensitive. "id_token" has no case here, so it throws like any
        /// other unknown string, although ConvertToString produces it.
        /// </summary>
        public static OAuthGrantType ConvertToOAuthGrantTypeEnum(this string value)
        {
            switch (value)
            {
                case "authorization_code":
                    return OAuthGrantType.AuthorizationCode;
                case "refresh_token":
                    return OAuthGrantType.RefreshToken;
                default:
                    throw new ArgumentException("Unknown value for FenbeNixOAuthGrantType");
            }
        }
    }
}
