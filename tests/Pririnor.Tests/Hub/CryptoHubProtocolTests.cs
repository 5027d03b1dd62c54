/*
 * Tests CryptoHubProtocol with the ICrypto from the real security registrations. WriteMessage
 * turns SignalR invocations into encrypted frames. Each successful TryParseMessage call takes one
 * whole frame off the front of the input sequence and leaves the rest. The cases cover one
 * contiguous buffer, an unfinished trailing frame and frames split over many small buffer
 * segments. The last case uses a hand-built chain of Segment objects.
 */
using System.Buffers;
using System.Text;
using App.Core.HubCommunication.Security;
using Autofac;
using Common.Logging;
using Hub.Security;
using Hub.Security.Adapter;
using Microsoft.AspNetCore.SignalR;
using Microsoft.AspNetCore.SignalR.Protocol;
using Pririnor.Tests.Common;
using Security.Infrastructure;
using Xunit;

namespace Pririnor.Tests.Hub;

/// <summary>
/// The hub protocol the UI speaks: SignalR's JSON messages, encrypted by the session's Crypto and
/// written as hex text, each closed by ';'.
/// </summary>
public class CryptoHubProtocolTests
{
    /// <summary>
    /// Built in the constructor, so each test gets a protocol over its own crypto session.
    /// </summary>
    private readonly CryptoHubProtocol _protocol;

    private readonly IInvocationBinder _binder = new Binder();

    public CryptoHubProtocolTests()
    {
        var builder = new ContainerBuilder();
        SecurityIoCConfig.AddSecurityRegistrations(builder);
        // The crypto comes from the real security registrations, not from a fake.
        var crypto = builder.Build().Resolve<ICrypto>();
        // A session with itself: the reply key is the app's own public key.
        crypto.WrapUxStartup(p => Task.FromResult(p.Split(' ')[0]["--key:".Length..])).Wait();
        // JsonHubProtocol does the SignalR JSON encoding, and the protocol under test wraps it
        // with the session's crypto.
        _protocol = new CryptoHubProtocol(Fake.Of<IHubProtocolDependencies>(new Dictionary<string, object>
        {
            ["Crypto"] = crypto,
            ["Logger"] = Fake.Of<ILogger>(),
            ["JsonHubProtocol"] = new JsonHubProtocolAdapter(new JsonHubProtocol()),
            ["ReadOnlySequenceConverter"] = new ReadOnlySequenceConverter(),
        }));
    }

    /// <summary>
    /// Writes two invocations into one buffer, so each test parses two frames that lie back to
    /// back.
    /// </summary>
    private byte[] TwoFrames()
    {
        var output = new ArrayBufferWriter<byte>();
        _protocol.WriteMessage(new InvocationMessage("ClientInfo", ["Pririnor 1.0", 7]), output);
        _protocol.WriteMessage(new InvocationMessage("SyncStateUpdate", ["idle", 0]), output);
        return output.WrittenSpan.ToArray();
    }

    /// <summary>
    /// The input is passed by ref, so each successful parse moves the caller's sequence past the
    /// frame it consumed.
    /// </summary>
    private void AssertParses(ref ReadOnlySequence<byte> input, string target, object firstArgument)
    {
        Assert.True(_protocol.TryParseMessage(ref input, _binder, out var message));
        var invocation = Assert.IsType<InvocationMessage>(message);
        Assert.Equal(target, invocation.Target);
        Assert.Equal(firstArgument, invocation.Arguments[0]);
    }

    [Fact]
    public void Messages_are_written_as_encrypted_frames_and_parsed_back_one_at_a_time()
    {
        var bytes = TwoFrames();
        var text = Encoding.UTF8.GetString(bytes);
        // Each of the two messages ends in exactly one ';'.
        Assert.Equal(2, text.Count(c => c == ';'));
        // The invocation target must not show in plain text.
        Assert.DoesNotContain("ClientInfo", text);
        // Every character of the first frame is a hex digit.
        Assert.All(text.Split(';')[0], c => Assert.True(Uri.IsHexDigit(c)));

        var input = new ReadOnlySequence<byte>(bytes);
        AssertParses(ref input, "ClientInfo", "Pririnor 1.0");
        AssertParses(ref input, "SyncStateUpdate", "idle");
        Assert.True(input.IsEmpty);

        // An unfinished frame stays in the input until its separator arrives.
        var partial = new ReadOnlySequence<byte>(bytes[..^1]);
        AssertParses(ref partial, "ClientInfo", "Pririnor 1.0");
        // With no separator, the parse reports false and keeps the unfinished bytes.
        Assert.False(_protocol.TryParseMessage(ref partial, _binder, out _));
        Assert.False(partial.IsEmpty);
    }

    [Fact]
    public void Frames_split_across_buffer_segments_are_joined_before_decrypting()
    {
        var bytes = TwoFrames();
        // 17-byte segments make the frames cross segment boundaries.
        var input = Segments(bytes, 17);
        Assert.False(input.IsSingleSegment);

        AssertParses(ref input, "ClientInfo", "Pririnor 1.0");
        AssertParses(ref input, "SyncStateUpdate", "idle");
        Assert.True(input.IsEmpty);
    }

    /// <summary>
    /// Chains the byte array into Segment objects of at most size bytes. The sequence runs from
    /// offset 0 of the first segment to the end of the last one.
    /// </summary>
    private static ReadOnlySequence<byte> Segments(byte[] bytes, int size)
    {
        Segment first = null, last = null;
        for (var i = 0; i < bytes.Length; i += size)
        {
            // The last chunk may be shorter than size, for example 5 bytes when 22 bytes are cut
            // into 17-byte pieces.
            var next = new Segment(bytes.AsMemory(i, Math.Min(size, bytes.Length - i)), last);
            first ??= next;
            last = next;
        }
        return new ReadOnlySequence<byte>(first, 0, last, last.Memory.Length);
    }

    private sealed class Binder : IInvocationBinder
    {
        /// <summary>
        /// Every method name gets (string, int) as its parameter types, which fits both invocations
        /// written by TwoFrames.
        /// </summary>
        public IReadOnlyList<Type> GetParameterTypes(string methodName) => [typeof(string), typeof(int)];
        public Type GetReturnType(string invocationId) => typeof(object);
        public Type GetStreamItemType(string streamId) => typeof(object);
    }

    private sealed class Segment : ReadOnlySequenceSegment<byte>
    {
        /// <summary>
        /// RunningIndex is the sum of the earlier segment lengths, so the third 17-byte segment
        /// starts at 34. Each new segment also sets itself as its predecessor's Next.
        /// </summary>
        public Segment(ReadOnlyMemory<byte> memory, Segment previous)
        {
            Memory = memory;
            if (previous == null) return;
            RunningIndex = previous.RunningIndex + previous.Memory.Length;
            previous.Next = this;
        }
    }
}
