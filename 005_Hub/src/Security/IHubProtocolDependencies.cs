/*
 * Bundles the crypto service, logger, JSON hub protocol and sequence converter into one interface,
 * letting a consumer take them as a single dependency.
 */
using App.Core.HubCommunication.Security;
using Hub.Security.Adapter;
using Common.Infrastructure;
using Common.Logging;

namespace Hub.Security;

[NoIocRegistrationRequired]
public interface IHubProtocolDependencies
{
    ICrypto Crypto { get; }
    ILogger Logger { get; }
    IJsonHubProtocol JsonHubProtocol { get; }
    IReadOnlySequenceConverter ReadOnlySequenceConverter { get; }
}
