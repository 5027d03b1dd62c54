/*
 * The three OAuth grant types the client distinguishes; AuthorizationCode is the default value.
 */
namespace Core.API
{
    public enum OAuthGrantType
    {
        AuthorizationCode,
        RefreshToken,
        IdToken
    }
}
