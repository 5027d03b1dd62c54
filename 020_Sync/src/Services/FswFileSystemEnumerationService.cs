/*
 * Builds a flat snapshot of the local file system below a start path. The root entry comes first,
 * followed by every entry the recursive enumerator yields through the sync folder filter. Each raw
 * entry is converted to a FileSystemEntry together with its validation errors, and entries
 * carrying errors are reported and removed before the list is returned. Path-too-long, security
 * and invalid-name exceptions are recorded against their path and then rethrown, so the caller
 * still sees the failure.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Common.Exceptions;
using Common.Logging;
using Core.Models;
using Core.Services;
using Sync.SyncEngine;

namespace Sync.Services
{
    public class FswFileSystemEnumerationService : IFileSystemEnumerationService
    {
        private readonly IFileSystemEntryAnalyzer _fileSystemEntryAnalyzer;
        private readonly IFileSystemEnumerator _fileSystemEnumerator;
        private readonly IFileSystemInfoConverter _fileSystemInfoConverter;
        private readonly ILogger _logger;
        private readonly ISafeIoService _safeFileIoService;
        private readonly ISyncErrorController _syncErrorController;
        private readonly ISyncErrorsHelper _syncErrorsHelper;
        private readonly IFilterWhitelist _filterWhitelist;

        public FswFileSystemEnumerationService(ILogger logger, ISafeIoService safeFileIoService,
            IFileSystemInfoConverter fileSystemInfoConverter, ISyncErrorsHelper syncErrorsHelper,
            IFileSystemEnumerator fileSystemEnumerator, ISyncErrorController syncErrorController,
            IFileSystemEntryAnalyzer fileSystemEntryAnalyzer, IFilterWhitelist filterWhitelist)
        {
            _logger = logger;
            _safeFileIoService = safeFileIoService;
            _fileSystemInfoConverter = fileSystemInfoConverter;
            _syncErrorsHelper = syncErrorsHelper;
            _fileSystemEnumerator = fileSystemEnumerator;
            _syncErrorController = syncErrorController;
            _fileSystemEntryAnalyzer = fileSystemEntryAnalyzer;
            _filterWhitelist = filterWhitelist;
        }

        public List<FileSystemEntry> Snapshot(string startPath, string downloadsPath, CancellationToken token)
        {
            _logger.Info("FileSystemSnapshot: Get file system snapshot started. Root " + startPath);
            // The root is read directly rather than through the enumerator and is placed first in
            // the list.
            var serviceResults = new List<FileSystemInfoConverterResult>
            {
                GetRootInfo(startPath)
            };

            try
            {
                // AddRange consumes the lazy sequence inside the try, so exceptions raised while
                // enumerating or converting reach the catch blocks below. Converted entries with a
                // null result or a null path are dropped.
                serviceResults.AddRange(
                    GetChildrenRecursiveInfo(startPath, downloadsPath, token)
                        .Where(s => s.Result?.Path != null)
                );
            }
            catch (LocalPathTooLongException exception)
            {
                _syncErrorController.AddByLocalPath(
                    Common.Enumerations.OperationExecutionError.PathTooLong,
                    exception.FullPath);
                // The bare throw keeps the original stack trace; the snapshot is abandoned after
                // the error has been recorded.
                throw;
            }
            catch (LocalSecurityException ex)
            {
                _syncErrorController.AddByLocalPath(Common.Enumerations.OperationExecutionError.LocalSecurityException,
                    ex.FullPath);
                throw;
            }
            catch (LocalInvalidFileNameException ex)
            {
                _syncErrorController.AddByLocalPath(Common.Enumerations.OperationExecutionError.LocalInvalidFileName,
                    ex.FullPath);
                throw;
            }

            // Entries with validation errors, including the root, are removed from serviceResults
            // in place, so only error-free results reach the returned list.
            _syncErrorsHelper.FilterAndReport(serviceResults);

            return serviceResults.Select(serviceResult => serviceResult.Result).ToList();
        }

        private FileSystemInfoConverterResult GetRootInfo(string startPath)
        {
            var fileSystemInfo = _safeFileIoService.GetFileSystemInfo(startPath);
            var rootInfo = _fileSystemInfoConverter.ToFileSystemEntry(fileSystemInfo);
            // Clearing the parent id puts the root at the top of the snapshot tree.
            rootInfo.Result.ParentLuid = null;
            return rootInfo;
        }

        private IEnumerable<FileSystemInfoConverterResult> GetChildrenRecursiveInfo(string startPath,
            string downloadsPath, CancellationToken token)
        {
            // A new filter is built for each snapshot from the downloads path and the shared error
            // controller, entry analyzer and whitelist.
            var fileSystemEnumeratorFilter = SyncFolderEnumerationFilter.Create(downloadsPath, _syncErrorController,
                _fileSystemEntryAnalyzer, _filterWhitelist);

            var fileSystemInfoEnumeratedRecursive = _fileSystemEnumerator.Enumerate(
                startPath, fileSystemEnumeratorFilter, token);

            // The conversion is deferred, so nothing is read until Snapshot enumerates the result.
            return fileSystemInfoEnumeratedRecursive.Select(fileInfo => _fileSystemInfoConverter.ToFileSystemEntry(fileInfo));
        }
    }
}
