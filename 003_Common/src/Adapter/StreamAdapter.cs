using System.IO;

namespace Common.Adapter;

/// <summary>
/// Base of the stream adapters: forwards IStream to the wrapped stream, which it owns.
/// </summary>
public abstract class StreamAdapter : IStream
{
    protected Stream Stream { get; }

    protected StreamAdapter(Stream stream)
    {
        Stream = stream;
    }

    public long Length => Stream.Length;

    public void SetLength(long value) => Stream.SetLength(value);

    public long Seek(long offset, SeekOrigin origin) => Stream.Seek(offset, origin);

    public int Read(byte[] array, int offset, int count) => Stream.Read(array, offset, count);

    public void Write(byte[] array, int offset, int count) => Stream.Write(array, offset, count);

    public void Dispose() => Stream.Dispose();
}
