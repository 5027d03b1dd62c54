/*
 * Supplies CryptoHubProtocol's collaborators. Crypto, logger and converter are resolved from the
 * static IoC container on each property read.
 */
using App.Core.HubCommunication.Security;
using Common.Infrastructure;
using Common.IoC;
using Common.Logging;
using Hub.Security.Adapter;
using Microsoft.AspNetCore.SignalR;
using Microsoft.AspNetCore.SignalR.Protocol;
using Microsoft.Extensions.Options;
using System.Text.Json;

namespace Hub.Security;

[NoIocRegistrationRequired]
public class HubProtocolDependencies : IHubProtocolDependencies
{
    public ICrypto Crypto => IoCContainer.Resolve<ICrypto>();
    public ILogger Logger => IoCContainer.Resolve<ILogger>();

    /// <summary>
    /// Builds a new wrapped JSON protocol on every read. Payload deserialization matches property
    /// names case-insensitively.
    /// </summary>
    public IJsonHubProtocol JsonHubProtocol => new JsonHubProtocolAdapter(new JsonHubProtocol(new OptionsWrapper<JsonHubProtocolOptions>(new JsonHubProtocolOptions()
    {
        PayloadSerializerOptions = new JsonSerializerOptions()
        {
            PropertyNameCaseInsensitive = true
        }
    })));

    public IReadOnlySequenceConverter ReadOnlySequenceConverter => IoCContainer.Resolve<IReadOnlySequenceConverter>();
}
