/*
 * Reads a file as byte-array chunks of a requested size. It returns either the first chunk alone
 * or a sequence of chunks starting at an offset, and both forms also take the file size.
 */
using System.Collections.Generic;

namespace Core.Services
{
    public interface IFileChunker
    {
        byte[] GetFirstChunk(string filePath, long requestedChunkSize, long fileSize);
        IEnumerable<byte[]> GetFileChunks(string filePath, long offset, long requestedChunkSize, long fileSize);
    }
}
