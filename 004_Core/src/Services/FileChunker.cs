/*
 * Reads a file as fixed-size byte chunks for uploading, either just the first chunk or a lazy
 * sequence of chunks from a given offset. Each chunk reopens the file with shared read, write and
 * delete access, seeks to its position and reads once. A failed open or read, or a read returning
 * fewer bytes than the chunk length, becomes an UploadFileFailedException marked Unreadable. The
 * caller-supplied fileSize, not the file's current length, bounds the chunks.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Common.Adapter;
using Common.Enumerations;
using Common.Exceptions;
using Common.Logging;

namespace Core.Services
{
    public class FileChunker : IFileChunker
    {
        private readonly ILogger _logger;
        private readonly IFileStreamFactory _fileStreamFactory;

        public FileChunker(ILogger logger, IFileStreamFactory fileStreamFactory)
        {
            _logger = logger;
            _fileStreamFactory = fileStreamFactory;
        }

        /// <summary>
        /// The chunk length is min(requestedChunkSize, fileSize), so a 0-byte file yields an empty
        /// array.
        /// </summary>
        public byte[] GetFirstChunk(string filePath, long requestedChunkSize, long fileSize)
        {
            var chunk = new byte[GetChunkSize(requestedChunkSize, 0, fileSize)];
            
            ReadFromExistingFile(filePath, chunk, 0);
            
            return chunk;
        }

        /// <summary>
        /// This is an iterator, so nothing runs until enumeration starts, not even the empty-path
        /// check. Each chunk is read only when it is requested. Example: offset 0, chunk size 4 and
        /// fileSize 10 yield chunks of 4, 4 and 2 bytes.
        /// </summary>
        public IEnumerable<byte[]> GetFileChunks(string filePath, long offset, long requestedChunkSize, long fileSize)
        {
            if (string.IsNullOrWhiteSpace(filePath))
            {
                throw new ArgumentException("Path mustn't be empty");
            }

            long currentPosition = offset;

            while (currentPosition < fileSize)
            {
                var chunk = new byte[GetChunkSize(requestedChunkSize, currentPosition, fileSize)];
                
                ReadFromExistingFile(filePath, chunk, currentPosition);

                currentPosition += chunk.Length;
                yield return chunk;
            }
        }

        /// <summary>
        /// The last chunk is trimmed to the bytes remaining before streamLength.
        /// </summary>
        private static long GetChunkSize(long requestedChunkSize, long position, long streamLength)
        {
            return Math.Min(requestedChunkSize, streamLength - position);
        }

        private void ReadFromExistingFile(string existingFilePath, byte[] chunk, long position)
        {
            int actualReadSize;

            try
            {
                using IFileStream stream = _fileStreamFactory.NewFileStream(existingFilePath, FileMode.Open,
                    FileAccess.Read, FileShare.Read | FileShare.Write | FileShare.Delete);
                stream.Seek(position, SeekOrigin.Begin);
                actualReadSize = stream.Read(chunk, 0, chunk.Length);
            }
            catch (Exception e)
            {
                _logger.Info("Failed to read from uploading file {0}", existingFilePath, e);
                throw new UploadFileFailedException(e, OperationExecutionError.Unreadable);
            }

            // This check sits outside the try, so its exception is not caught and wrapped a second
            // time.
            if (actualReadSize != chunk.Length)
            {
                _logger.Info($"Read {actualReadSize} but expected {chunk.Length}. Stop uploading. Throw UploadFileFailedException");
                throw new UploadFileFailedException(new IOException(), OperationExecutionError.Unreadable);
            }
        }
    }
}
