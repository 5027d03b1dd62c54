/*
 * Wraps the current Windows identity obtained from the factory, exposing its user's security
 * identifier wrapper.
 */
using System.Security.Principal;
using Common.Infrastructure;

namespace Common.Adapter
{
    [NoIocRegistrationRequired]
    public interface IWindowsIdentity
    {
        ISecurityIdentifier User { get; }
    }

    public interface IWindowsIdentityFactory
    {
        IWindowsIdentity GetCurrent();
    }
}
