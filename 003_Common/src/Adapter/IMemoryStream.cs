/*
 * Extends IStream with access to the underlying MemoryStream; the factory builds one over a
 * supplied byte buffer.
 */
using System;
using System.IO;
using Common.Infrastructure;

namespace Common.Adapter
{
    [NoIocRegistrationRequired]
    public interface IMemoryStream : IStream, IDisposable
    {
        MemoryStream Instance { get; }
    }

    public interface IMemoryStreamFactory
    {
        IMemoryStream NewMemoryStream(byte[] buffer);
    }
}
