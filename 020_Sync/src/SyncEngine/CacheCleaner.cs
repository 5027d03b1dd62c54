/*
 * Deletes the files of a cache directory that were last written more than 24 hours ago. A file
 * named "file.lock" is always kept. When a delete fails, the file is logged as a warning and left
 * in place, and the loop goes on with the remaining files.
 */
using Common.Adapter;
using Common.Logging;

namespace Sync.SyncEngine
{
    public class CacheCleaner : ICacheCleaner
    {
        /// <summary>
        /// Compared against TotalHours with &lt;=, so a file written exactly 24 hours ago is still
        /// kept.
        /// </summary>
        private const long KeepCacheFileThresholdInHours = 24;
        private readonly IDateTimeFactory _dateTimeFactory;
        private readonly IDirectoryInfoFactory _directoryInfoFactory;
        private readonly IFile _file;
        private readonly ILogger _logger;

        public CacheCleaner(IDirectoryInfoFactory directoryInfoFactory, IFile file, IDateTimeFactory dateTimeFactory, ILogger logger)
        {
            _directoryInfoFactory = directoryInfoFactory;
            _file = file;
            _dateTimeFactory = dateTimeFactory;
            _logger = logger;
        }

        public void DeleteOldCacheFiles(string cachePath)
        {
            var cacheDirectory = _directoryInfoFactory.NewDirectoryInfo(cachePath);
            foreach (var fileInfo in cacheDirectory.EnumerateFiles())
            {
                if (!FileShouldBeSkipped(fileInfo))
                {
                    DeleteFile(fileInfo);
                }
            }
        }

        private bool FileShouldBeSkipped(IFileInfo fileInfo)
        {
            return IsLockFile(fileInfo) || FileWasModifiedWithinThreshold(fileInfo);
        }

        private static bool IsLockFile(IFileInfo fileInfo)
        {
            return fileInfo.Name == "file.lock";
        }

        private bool FileWasModifiedWithinThreshold(IFileInfo fileInfo)
        {
            // Both times are UTC. Example: a file written 30 hours ago gives 30 > 24, so it is
            // deleted. A LastWriteTimeUtc in the future gives a negative span, so the file is
            // kept.
            return (_dateTimeFactory.UtcNow.Instance - fileInfo.LastWriteTimeUtc).TotalHours <= KeepCacheFileThresholdInHours;
        }

        private void DeleteFile(IFileInfo fileInfo)
        {
            try
            {
                _file.Delete(fileInfo.FullName);
            }
            catch
            {
                _logger.Warn($"Failed to delete cache file {fileInfo.FullName}");
            }
        }
    }
}
