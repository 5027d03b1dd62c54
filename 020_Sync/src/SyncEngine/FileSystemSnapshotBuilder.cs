/*
 * Takes a snapshot of the file system below a start path through the enumeration service, picks
 * its root entry and wraps both in a FileSystemSnapshot. The enumeration is timed under one
 * performance label, and the entry count is logged afterwards.
 */
using System.Linq;
using System.Threading;
using Common.Logging;
using Core.Logging;
using Core.Models;
using Sync.Services;

namespace Sync.SyncEngine;

class FileSystemSnapshotBuilder
{
    private readonly ILogger _logger;
    private readonly IPerformanceLogger _performanceLogger;
    private readonly IFileSystemEnumerationService _fileSystemEnumerationService;

    public FileSystemSnapshotBuilder(ILogger logger, IPerformanceLogger performanceLogger, IFileSystemEnumerationService fileSystemEnumerationService)
    {
        _logger = logger;
        _performanceLogger = performanceLogger;
        _fileSystemEnumerationService = fileSystemEnumerationService;
    }

    public FileSystemSnapshot Build(string startPath, string downloadsPath, CancellationToken token)
    {
        _performanceLogger.StartMeasuring("SyncPass0_FilesystemEnumerationService_Snapshot");

        // The token goes to the enumeration service, so cancellation is handled there.
        var fsEntries = _fileSystemEnumerationService.Snapshot(startPath, downloadsPath, token);

        // The root is the first entry with a null ParentLuid; when no entry has one,
        // FirstOrDefault yields null and the snapshot's Root is null.
        var root = fsEntries.FirstOrDefault(f => f.ParentLuid == null);

        var fsSnapshot = new FileSystemSnapshot(fsEntries, root);

        // If Snapshot throws, for example on cancellation, this stop call is never reached.
        _performanceLogger.StopMeasuring("SyncPass0_FilesystemEnumerationService_Snapshot");

        _logger.Info("File snapshot count: {0}", fsSnapshot.Count);

        return fsSnapshot;
    }
}
