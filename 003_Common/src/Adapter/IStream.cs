/*
 * Minimal stream contract shared by the file and memory stream wrappers: length, resizing,
 * seeking, and reading or writing byte ranges.
 */
using System;

namespace Common.Adapter
{
    // ReSharper disable once InconsistentNaming
    public interface IStream : IDisposable
    {
        long Length { get; }
        void SetLength(long value);
        
        long Seek(long offset, System.IO.SeekOrigin origin);
        int Read(byte[] array, int offset, int count);

        void Write(byte[] array, int offset, int count);
    }
}
