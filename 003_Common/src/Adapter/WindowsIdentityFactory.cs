/*
 * Gives the current Windows user's identity and its security identifiers through adapters,
 * wrapping nested identifiers on demand and passing null through as null.
 */
using System.Security.Principal;

namespace Common.Adapter;

// WindowsIdentity exists only on Windows; elsewhere GetCurrent throws PlatformNotSupportedException.
public class WindowsIdentityFactory : IWindowsIdentityFactory
{
    public IWindowsIdentity GetCurrent() => new WindowsIdentityAdapter(WindowsIdentity.GetCurrent());
}

public class WindowsIdentityAdapter : IWindowsIdentity
{
    private readonly WindowsIdentity _identity;

    public WindowsIdentityAdapter(WindowsIdentity identity)
    {
        _identity = identity;
    }

    /// <summary>
    /// Each read builds a new adapter; a null User is returned as null, not as an adapter around
    /// null.
    /// </summary>
    public ISecurityIdentifier User => _identity.User == null ? null : new SecurityIdentifierAdapter(_identity.User);
}

public class SecurityIdentifierAdapter : ISecurityIdentifier
{
    private readonly SecurityIdentifier _securityIdentifier;

    public SecurityIdentifierAdapter(SecurityIdentifier securityIdentifier)
    {
        _securityIdentifier = securityIdentifier;
    }

    public ISecurityIdentifier AccountDomainSid =>
        _securityIdentifier.AccountDomainSid == null ? null : new SecurityIdentifierAdapter(_securityIdentifier.AccountDomainSid);

    /// <summary>
    /// Returns the wrapped identifier's own string form, so adapters print the same as the
    /// SecurityIdentifier.
    /// </summary>
    public override string ToString() => _securityIdentifier.ToString();
}
