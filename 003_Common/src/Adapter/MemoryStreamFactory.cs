/*
 * Wraps the caller's array directly in a fixed-size stream, so writes change that array.
 */
using System.IO;

namespace Common.Adapter;

public class MemoryStreamFactory : IMemoryStreamFactory
{
    public IMemoryStream NewMemoryStream(byte[] buffer)
    {
        return new MemoryStreamAdapter(new MemoryStream(buffer));
    }
}
