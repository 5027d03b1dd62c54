using System;

namespace Core.API
{
    public static class OAuthGrandTypeExtensions
    {
        public static string ConvertToString(this OAuthGrandType value)
        {
            switch (value)
            {
                case OAuthGrandType.AuthorizationCode:
                    return "authorization_code";
                case OAuthGrandType.RefreshToken:
                    return "refresh_token";
                case OAuthGrandType.IdToken:
                    return "id_token";
                default:
                    // IdToken can be written as a string, but parsing cannot read "id_token" back.
                    throw new ArgumentException("Unknown value for FenbeNixOAuthGrandType");
            }
        }

        /// <summary>
        /// Parsing is case-sensitive and throws on anything other than the two known values.
        /// </summary>
        public static OAuthGrandType ConverToOAuthGrandTypeEnum(this string value)
        {
            switch (value)
            {
                case "authorization_code":
                    return OAuthGrandType.AuthorizationCode;
                case "refresh_token":
                    return OAuthGrandType.RefreshToken;
                default:
                    throw new ArgumentException("Unknown value for FenbeNixOAuthGrandType");
            }
        }
    }
}
