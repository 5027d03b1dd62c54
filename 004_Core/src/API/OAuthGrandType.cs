namespace Core.API
{
    /// <summary>
    /// OAuth grant types the client uses.
    /// </summary>
    public enum OAuthGrandType
    {
        AuthorizationCode,
        RefreshToken,
        IdToken
    }
}
