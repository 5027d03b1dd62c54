/*
 * Wraps a security identifier, exposing its account domain identifier as another wrapper.
 */
using System.Security.Principal;
using Common.Infrastructure;

namespace Common.Adapter
{
    [NoIocRegistrationRequired]
    public interface ISecurityIdentifier
    {
        ISecurityIdentifier AccountDomainSid { get; }
    }
}
