/*
 * Adds FileStream-specific members to IStream, such as a flush to disk, position setting and
 * close; the factory opens one from path, mode, access and share.
 */
using System;
using System.IO;
using Common.Infrastructure;

namespace Common.Adapter
{
    [NoIocRegistrationRequired]
    public interface IFileStream : IStream, IDisposable
    {
        FileStream Instance { get; }

        void Flush(bool flushToDisk);

        void SetPosition(long position);

        void Close();
    }

    public interface IFileStreamFactory
    {
        IFileStream NewFileStream(string path, FileMode mode, FileAccess access, FileShare share);
    }
}
