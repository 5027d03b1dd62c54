/*
 * Kinds of OAuth token: None is the default value, followed by Bearer and JSession.
 */
namespace Core.API
{
    public enum OAuthTokenType
    {
        None,
        Bearer,
        JSession
    }
}
