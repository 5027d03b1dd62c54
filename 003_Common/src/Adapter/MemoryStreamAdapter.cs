/*
 * Adds typed MemoryStream access on top of the shared StreamAdapter.
 */
using System.IO;

namespace Common.Adapter;

public class MemoryStreamAdapter : StreamAdapter, IMemoryStream
{
    /// <summary>
    /// Because this property casts, the constructor's stream must be a MemoryStream.
    /// </summary>
    public MemoryStream Instance => (MemoryStream)base.Stream;

    public MemoryStreamAdapter(Stream stream) : base(stream)
    {
    }

    /// <summary>
    /// A stream backed by a buffer cannot grow beyond the array's length.
    /// </summary>
    public MemoryStreamAdapter(byte[] buffer) : this(new MemoryStream(buffer))
    {
    }
}
