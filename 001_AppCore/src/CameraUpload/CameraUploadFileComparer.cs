/*
 * Decides whether two files on disk differ. It first compares their lengths and, only when those
 * match, reads both byte by byte in 1024-byte chunks. Any failure in either check is wrapped in
 * CameraUploadFileComparasionException and propagates out of FilesAreDifferent. Streams are opened
 * read-only while letting other handles read, write or delete the file, and they are disposed even
 * when the comparison throws.
 */
using System;
using System.IO;
using System.Linq;
using Common.Adapter;
using Common.Logging;

namespace App.Core.CameraUpload
{
    public class CameraUploadFileComparer : ICameraUploadFileComparer
    {
        readonly IFile _file;
        readonly IFileInfoFactory _fileInfoFactory;
        readonly ILogger _logger;

        public CameraUploadFileComparer(IFile file, IFileInfoFactory fileInfoFactory, ILogger logger)
        {
            _file = file;
            _fileInfoFactory = fileInfoFactory;
            _logger = logger;
        }

        /// <summary>
        /// The ReadWrite and Delete sharing flags let the open succeed while another handle has the
        /// file open for writing or pending deletion.
        /// </summary>
        IFileStream GetReadOnlyStream(string filePath)
        {
            return _file.Open(filePath, FileMode.Open, FileAccess.Read,
                FileShare.ReadWrite | FileShare.Delete);
        }

        bool FilesDifferentBySize(string tempFilePath, string finalPath)
        {
            try
            {
                var tempFileInfo = _fileInfoFactory.NewFileInfo(tempFilePath);
                var finalFileInfo = _fileInfoFactory.NewFileInfo(finalPath);

                // Length is compared without opening either file for reading, which makes it a
                // cheap first test.
                return tempFileInfo.Length != finalFileInfo.Length;
            }
            catch (Exception ex)
            {
                throw new CameraUploadFileComparasionException(ex);
            }
        }

        bool FilesDifferentByContent(string tempFilePath, string finalPath)
        {
            // Both start as null so the finally block disposes only the streams actually opened,
            // for example when the second open throws.
            IFileStream tempStream = null;
            IFileStream finalStream = null;
            try
            {
                tempStream = GetReadOnlyStream(tempFilePath);
                finalStream = GetReadOnlyStream(finalPath);

                return StreamsDiffer(tempStream, finalStream);
            }
            catch (Exception ex)
            {
                throw new CameraUploadFileComparasionException(ex);
            }
            finally
            {
                tempStream?.Dispose();
                finalStream?.Dispose();
            }
        }

        bool StreamsDiffer(IFileStream stream1, IFileStream stream2)
        {
            var buffer1 = new byte[1024];
            var buffer2 = new byte[1024];

            int bytesRead;
            do
            {
                var result1 = stream1.Read(buffer1, 0, buffer1.Length);
                var result2 = stream2.Read(buffer2, 0, buffer2.Length);

                // Reads returning different byte counts are reported as different content straight
                // away.
                if (result1 != result2) return true;

                // Only the filled prefix of each buffer is compared, so stale bytes left from an
                // earlier, fuller read are ignored.
                if (!buffer1.Take(result1).SequenceEqual(buffer2.Take(result2))) return true;

                bytesRead = result1;
            } while (bytesRead == buffer1.Length);

            return false;
        }

        public bool FilesAreDifferent(string tempFilePath, string finalFilePath)
        {
            // The size check runs first, so content is read only for files of equal length.
            if (FilesDifferentBySize(tempFilePath, finalFilePath))
            {
                _logger.Info("CameraUploadFileComparer. FileSizes are different. " +
                             "tempFilePath: " + tempFilePath +
                             ", finalFilePath: " + finalFilePath);
                return true;
            }

            if (FilesDifferentByContent(tempFilePath, finalFilePath))
            {
                _logger.Info("CameraUploadFileComparer. Streams are different. " +
                             "tempFilePath: " + tempFilePath +
                             ", finalFilePath: " + finalFilePath);
                return true;
            }

            return false;
        }
    }
}
