/*
 * Gathers pushed byte chunks into one array; callers push, check IsFull against the size limit,
 * then pop the whole array, which also resets it to empty.
 */
namespace Sync.Services;

public class AccumulatingBuffer : IAccumulatingBuffer
{
    private readonly long _maxBufferSize;
    private byte[] _buffer = Array.Empty<byte>();

    public AccumulatingBuffer(long maxBufferSize)
    {
        _maxBufferSize = maxBufferSize;
    }

    public void Push(byte[] chunk)
    {
        _buffer = Concat(_buffer, chunk);
    }

    public bool IsFull()
    {
        // Uses >=, so a buffer that overshoots the limit after one large chunk still counts as
        // full.
        return _buffer.Length >= _maxBufferSize;
    }

    public byte[] PopWholeBuffer()
    {
        var oldBuffer = _buffer;
        _buffer = Array.Empty<byte>();
        return oldBuffer;
    }

    private static byte[] Concat(byte[] first, byte[] second)
    {
        var ms = new byte[first.Length + second.Length];
        Array.Copy(first, ms, first.Length);
        Array.Copy(second, 0, ms, first.Length, second.Length);
        return ms;
    }
}
