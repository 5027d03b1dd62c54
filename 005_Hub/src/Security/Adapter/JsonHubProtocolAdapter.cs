/*
 * Wraps SignalR's JsonHubProtocol behind IJsonHubProtocol and passes each call through unchanged.
 * CryptoHubProtocol depends only on that interface.
 */
using Microsoft.AspNetCore.SignalR;
using Microsoft.AspNetCore.SignalR.Protocol;
using System.Buffers;

namespace Hub.Security.Adapter;

public class JsonHubProtocolAdapter : IJsonHubProtocol
{
    private readonly JsonHubProtocol _jsonHubProtocol;

    public JsonHubProtocolAdapter(JsonHubProtocol jsonHubProtocol)
    {
        _jsonHubProtocol = jsonHubProtocol;
    }

    public int Version => _jsonHubProtocol.Version;

    public bool IsVersionSupported(int version) => _jsonHubProtocol.IsVersionSupported(version);

    public void WriteMessage(HubMessage message, IBufferWriter<byte> output) => _jsonHubProtocol.WriteMessage(message, output);

    /// <summary>
    /// Behaves like the wrapped parser: it advances input past one parsed message and returns false
    /// while no complete message is buffered.
    /// </summary>
    public bool TryParseMessage(ref ReadOnlySequence<byte> input, IInvocationBinder binder, out HubMessage message)
        => _jsonHubProtocol.TryParseMessage(ref input, binder, out message);
}
