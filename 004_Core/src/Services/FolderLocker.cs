/*
 * Marks a folder as locked by creating a hidden, system, not-indexed file named file.lock inside
 * it. A stream to that file stays open until Unlock or Dispose. Lock and Unlock serialise on a
 * private monitor. Failures are logged and reported as FolderLockResult.Failed instead of being
 * thrown.
 */
using System;
using System.IO;
using Common.Adapter;
using Common.Enumerations;
using Common.Logging;

namespace Core.Services
{
    public class FolderLocker : IFolderLocker, IDisposable
    {
        /// <summary>
        /// The open stream on the lock file. It is null before the first successful Lock and after
        /// Dispose.
        /// </summary>
        private IFileStream _fileStream;
        private readonly ILogger _logger;
        private readonly IPath _path;
        private readonly IFile _file;
        private readonly object _lockObject = new object();

        public const string FileName = "file" + ".lock";

        public FolderLocker(ILogger logger, IPath path, IFile file)
        {
            _logger = logger;
            _path = path;
            _file = file;
        }

        public FolderLockResult Lock(string folderPath)
        {
            lock (_lockObject)
            {
                try
                {
                    string filePath = _path.Combine(folderPath, FileName);
                    // OpenOrCreate reuses a lock file already present in the folder instead of
                    // failing on it.
                    _fileStream = _file.Open(filePath, FileMode.OpenOrCreate);
                    _file.SetAttributes(filePath, FileAttributes.Hidden | FileAttributes.System | FileAttributes.NotContentIndexed);
                }
                catch (Exception e)
                {
                    _logger.Info("Failed to lock folder {0}", folderPath, e);
                    return FolderLockResult.Failed;
                }
            }

            return FolderLockResult.Locked;
        }

        /// <summary>
        /// When no stream is open, nothing is done and Unlocked is returned.
        /// </summary>
        public FolderLockResult Unlock(string folderPath)
        {
            lock (_lockObject)
            {
                try
                {
                    if (_fileStream != null)
                    {
                        // The stream is closed before the delete, so this process's own handle
                        // does not keep the file in use.
                        _fileStream.Close();
                        string filePath = _path.Combine(folderPath, FileName);
                        if (File.Exists(filePath))
                        {
                            try
                            {
                                // A failed delete is ignored and the result is still Unlocked, so
                                // the lock file can remain on disk.
                                _file.Delete(filePath);
                            }
                            catch
                            {
                                // ignored
                            }
                        }

                        _fileStream.Dispose();
                    }
                }
                catch (Exception e)
                {
                    _logger.Info("Failed to unlock folder {0}", folderPath, e);
                    return FolderLockResult.Failed;
                }
            }

            return FolderLockResult.Unlocked;
        }

        /// <summary>
        /// This does not delete the lock file. It only releases the stream and clears the field, so
        /// a later Dispose does nothing.
        /// </summary>
        public void Dispose()
        {
            _fileStream?.Dispose();
            _fileStream = null;
            GC.SuppressFinalize(this);
        }
    }
}
