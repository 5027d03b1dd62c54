namespace Common.WebDav
{
    /// <summary>
    /// Credential kinds numbered 0 to 4; None is the default.
    /// </summary>
    public enum CredentialType
    {
        None = 0,
        Generic = 1,
        DomainPassword = 2,
        DomainCertificate = 3,
        DomainVisiblePassword = 4
    }
}
