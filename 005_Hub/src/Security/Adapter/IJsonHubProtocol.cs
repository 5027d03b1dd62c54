/*
 * Declares the part of a SignalR hub protocol used here: checking protocol versions, writing a
 * HubMessage into a byte buffer, and parsing one back from a byte sequence.
 */
using Common.Infrastructure;
using Microsoft.AspNetCore.SignalR;
using Microsoft.AspNetCore.SignalR.Protocol;
using System.Buffers;

namespace Hub.Security.Adapter;

[NoIocRegistrationRequired]
public interface IJsonHubProtocol
{
    int Version { get; }
    bool IsVersionSupported(int version);
    void WriteMessage(HubMessage message, IBufferWriter<byte> output);
    public bool TryParseMessage(ref ReadOnlySequence<byte> input, IInvocationBinder binder, out HubMessage message);
}
