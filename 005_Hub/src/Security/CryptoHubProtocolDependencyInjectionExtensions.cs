/*
 * Adds CryptoHubProtocol as a singleton IHubProtocol on a SignalR builder.
 */
using Common.Infrastructure;
using Microsoft.AspNetCore.SignalR;
using Microsoft.AspNetCore.SignalR.Protocol;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;

namespace Hub.Security;

[NoIocRegistrationRequired]
public static class CryptoHubProtocolDependencyInjectionExtensions
{
    public static TBuilder AddCryptoProtocol<TBuilder>(this TBuilder builder)
        where TBuilder : ISignalRBuilder
    {
        // TryAddEnumerable skips the registration if this implementation is already listed, so
        // repeated calls register it only once.
        builder.Services.TryAddEnumerable(ServiceDescriptor.Singleton<IHubProtocol, CryptoHubProtocol>());
        return builder;
    }
}
