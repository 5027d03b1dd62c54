// Part of the WebSocket4Net stand-in (see WebSocket.cs): the connection's plain stream under
// ClientWebSocket. Writes go one at a time, so a ping frame from SendPing never lands inside one of
// ClientWebSocket's frames; the frames read are followed (RFC 6455, 5.2) so that a pong is told.
using System.Buffers.Binary;
using System.Security.Cryptography;

namespace WebSocket4Net;

/// <summary>
/// Passes reads and writes through to the connection, but lets only one write run at a time, so
/// WritePing's six-byte masked ping never lands inside another frame. After the HTTP upgrade
/// answer's blank line, it parses each incoming frame head: 2 bytes, then 2 or 8 bytes of length,
/// then 4 of mask, which is why the head buffer holds 14 bytes. It calls pong once a pong frame's
/// payload has been skipped.
/// </summary>
internal sealed class ControlFrameStream(Stream inner, Action pong) : Stream
{
    private readonly byte[] _head = new byte[14];
    private readonly SemaphoreSlim _writing = new(1, 1);
    private int _crlf, _headLength;
    private bool _isPong, _upgraded;
    private long _payloadLeft;

    public override bool CanRead => true;
    public override bool CanSeek => false;
    public override bool CanWrite => true;
    public override long Length => throw new NotSupportedException();
    public override long Position { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }

    /// <summary>A masked ping frame without payload, as a client sends it.</summary>
    public void WritePing()
    {
        var frame = new byte[6];
        frame[0] = 0x89;
        frame[1] = 0x80;
        RandomNumberGenerator.Fill(frame.AsSpan(2));
        Write(frame);
    }

    public override int Read(byte[] buffer, int offset, int count) => Read(buffer.AsSpan(offset, count));

    public override int Read(Span<byte> buffer)
    {
        var read = inner.Read(buffer);
        Watch(buffer[..read]);
        return read;
    }

    public override Task<int> ReadAsync(byte[] buffer, int offset, int count, CancellationToken cancellationToken) =>
        ReadAsync(buffer.AsMemory(offset, count), cancellationToken).AsTask();

    public override async ValueTask<int> ReadAsync(Memory<byte> buffer, CancellationToken cancellationToken = default)
    {
        var read = await inner.ReadAsync(buffer, cancellationToken);
        Watch(buffer.Span[..read]);
        return read;
    }

    public override void Write(byte[] buffer, int offset, int count) => Write(buffer.AsSpan(offset, count));

    public override void Write(ReadOnlySpan<byte> buffer)
    {
        _writing.Wait();
        try { inner.Write(buffer); }
        finally { _writing.Release(); }
    }

    public override Task WriteAsync(byte[] buffer, int offset, int count, CancellationToken cancellationToken) =>
        WriteAsync(buffer.AsMemory(offset, count), cancellationToken).AsTask();

    public override async ValueTask WriteAsync(ReadOnlyMemory<byte> buffer, CancellationToken cancellationToken = default)
    {
        await _writing.WaitAsync(cancellationToken);
        try { await inner.WriteAsync(buffer, cancellationToken); }
        finally { _writing.Release(); }
    }

    public override void Flush() => inner.Flush();
    public override Task FlushAsync(CancellationToken cancellationToken) => inner.FlushAsync(cancellationToken);
    public override long Seek(long offset, SeekOrigin origin) => throw new NotSupportedException();
    public override void SetLength(long value) => throw new NotSupportedException();

    protected override void Dispose(bool disposing)
    {
        if (disposing) inner.Dispose();
        base.Dispose(disposing);
    }

    /// <summary>Skips the HTTP answer to the upgrade (up to its empty line), then reads frame heads and skips payloads.</summary>
    private void Watch(ReadOnlySpan<byte> data)
    {
        for (var i = 0; i < data.Length; i++)
        {
            if (!_upgraded)
            {
                _crlf = data[i] == "\r\n"[_crlf % 2] ? _crlf + 1 : data[i] == '\r' ? 1 : 0;
                _upgraded = _crlf == 4;
                continue;
            }

            if (_payloadLeft > 0)
            {
                var skip = (int)Math.Min(_payloadLeft, data.Length - i);
                _payloadLeft -= skip;
                i += skip - 1;
                if (_payloadLeft == 0 && _isPong) pong();
                continue;
            }

            _head[_headLength++] = data[i];
            if (_headLength < 2) continue;
            var length = _head[1] & 0x7F;
            if (_headLength < 2 + (length == 126 ? 2 : length == 127 ? 8 : 0) + ((_head[1] & 0x80) != 0 ? 4 : 0)) continue;
            _payloadLeft = length switch
            {
                126 => BinaryPrimitives.ReadUInt16BigEndian(_head.AsSpan(2)),
                127 => BinaryPrimitives.ReadInt64BigEndian(_head.AsSpan(2)),
                _ => length
            };
            _isPong = (_head[0] & 0x0F) == 0xA;
            _headLength = 0;
            if (_payloadLeft == 0 && _isPong) pong();
        }
    }
}
