/*
 * Custom SignalR hub protocol that encrypts each outgoing JSON hub message and decrypts each
 * incoming one. To write, it serializes the message with the inner JSON protocol into a buffer,
 * encrypts that text, and writes the UTF-8 bytes of the result followed by one separator byte. To
 * read, it cuts one separator-terminated frame from the input, decodes and decrypts it, converts
 * the text back to bytes and hands them to the inner JSON protocol. All collaborators come from
 * IHubProtocolDependencies once, at construction.
 */
using App.Core.HubCommunication.Security;
using Common.Infrastructure;
using Common.Logging;
using Hub.Security.Adapter;
using Microsoft.AspNetCore.Connections;
using Microsoft.AspNetCore.SignalR;
using Microsoft.AspNetCore.SignalR.Protocol;
using System;
using System.Buffers;
using System.Text;

namespace Hub.Security;

[NoIocRegistrationRequired]
public class CryptoHubProtocol : IHubProtocol
{
    private const string ProtocolName = "fenbenix-secure";
    /// <summary>
    /// Frame delimiter between encrypted messages. Extraction cuts at its first occurrence, so it
    /// must never appear inside the encrypted text.
    /// </summary>
    private const byte RecordSeparator = 0x3B;

    private const int CryptoHubProtocolVersion = 1;

    private readonly IJsonHubProtocol _jsonHubProtocol;
    private readonly ICrypto _crypto;
    private readonly ILogger _logger;
    private readonly IReadOnlySequenceConverter _readOnlySequenceConverter;

    public CryptoHubProtocol(IHubProtocolDependencies dependencies)
    {
        _crypto = dependencies.Crypto;
        _logger = dependencies.Logger;
        _jsonHubProtocol = dependencies.JsonHubProtocol;
        _readOnlySequenceConverter = dependencies.ReadOnlySequenceConverter;
    }

    public string Name => ProtocolName;

    /// <summary>
    /// Reports the inner JSON version offset by 1000; an inner version of 1 would be reported as
    /// 1001. IsVersionSupported still checks against the inner protocol's versions.
    /// </summary>
    public int Version => 1000 + _jsonHubProtocol.Version;

    /// <summary>
    /// Text format, because frames are UTF-8 encoded encrypted strings.
    /// </summary>
    public TransferFormat TransferFormat => TransferFormat.Text;

    public ReadOnlyMemory<byte> GetMessageBytes(HubMessage message) => HubProtocolExtensions.GetMessageBytes(this, message);

    public bool IsVersionSupported(int version) => _jsonHubProtocol.IsVersionSupported(version);

    public bool TryParseMessage(ref ReadOnlySequence<byte> input, IInvocationBinder binder, out HubMessage message)
    {
        // Returns false and leaves input untouched while no separator has arrived, so SignalR can
        // call again once more bytes are buffered.
        if (!TryExtractMessageFromInput(ref input, out var singleInput))
        {
            message = null;
            return false;
        }

        // Frame bytes are read as UTF-8 text before decryption, mirroring how WriteMessage encodes
        // the ciphertext.
        var jsonHubProtocolMessage = _crypto.Decrypt(Encoding.UTF8.GetString(singleInput));
        _logger.Debug($"SignalR - Received Decrypted message ({jsonHubProtocolMessage?.Length ?? 0} characters)");

        // The inner parser needs its own record terminator in the decrypted text. WriteMessage
        // keeps that terminator because it encrypts the inner protocol's full output.
        return TryParseMessageUsingJsonHubProtocol(binder, out message, jsonHubProtocolMessage);
    }

    private bool TryParseMessageUsingJsonHubProtocol(IInvocationBinder binder, out HubMessage message, string signalRMessage)
    {
        var jsonHubProtocolInput = _readOnlySequenceConverter.CreateFromString(signalRMessage);
        return _jsonHubProtocol.TryParseMessage(ref jsonHubProtocolInput, binder, out message);
    }

    private static bool TryExtractMessageFromInput(ref ReadOnlySequence<byte> input, out ReadOnlySequence<byte> payload)
    {
        // Single-segment input is searched as one span, while multi-segment input is scanned
        // across segments with PositionOf.
        return input.IsSingleSegment
            ? TryExtractSingleMessageSingleSegment(ref input, out payload)
            : TryExtractSingleMessageMultiSegment(ref input, out payload);
    }

    private static bool TryExtractSingleMessageSingleSegment(ref ReadOnlySequence<byte> input, out ReadOnlySequence<byte> payload)
    {
        var span = input.First.Span;
        int index = span.IndexOf(RecordSeparator);
        if (index == -1)
        {
            payload = default;
            return false;
        }

        // The payload excludes the separator, and input moves just past it so the next call starts
        // at the following frame. For example, 10 bytes with the separator at index 4 give a
        // 4-byte payload and leave 5 bytes.
        payload = input.Slice(0, index);
        input = input.Slice(index + 1);
        return true;
    }

    private static bool TryExtractSingleMessageMultiSegment(ref ReadOnlySequence<byte> input, out ReadOnlySequence<byte> payload)
    {
        var position = input.PositionOf(RecordSeparator);
        if (!position.HasValue)
        {
            payload = default;
            return false;
        }

        payload = input.Slice(0, position.Value);
        // GetPosition(1, ...) steps one byte past the separator, just like index + 1 in the
        // single-segment path.
        input = input.Slice(input.GetPosition(1, position.Value));
        return true;
    }

    public void WriteMessage(HubMessage message, IBufferWriter<byte> output)
    {
        var jsonHubProtocolMessage = WriteMessageUsingJsonHubProtocol(message);
        var hubProtocolMessageEncrypted = _crypto.Encrypt(jsonHubProtocolMessage);

        var encodedOutputMessage = Encoding.UTF8.GetBytes(hubProtocolMessageEncrypted);

        output.Write(encodedOutputMessage);
        // The trailing separator is what lets the reading side find where this frame ends.
        output.Write(new[] { RecordSeparator });

        // Logs the length of the plain JSON, not of the encrypted text.
        _logger.Debug($"SignalR - Send Message ({jsonHubProtocolMessage?.Length ?? 0} characters)");
    }

    private string WriteMessageUsingJsonHubProtocol(HubMessage message)
    {
        // The inner output is fully buffered because encryption needs the complete message as one
        // string.
        var bufferedMessage = new ArrayBufferWriter<byte>();
        _jsonHubProtocol.WriteMessage(message, bufferedMessage);
        return Encoding.UTF8.GetString(bufferedMessage.WrittenSpan);
    }
}
