/*
 * Restores one file item in two stages: it downloads the file into a .cache folder under the
 * restore base path, then places that temporary file at each of the item's relative restore paths.
 * Every path but the last gets a copy and the last gets a move, so all copies read the temporary
 * file before the move consumes it. Failures become OperationExecutionError entries in the error
 * controller, one per affected path. Some failures are rethrown to abort the whole restore; others
 * are recorded, the item is skipped, and the restore goes on.
 */
using App.Core.BackupAndRestore.ErrorHandling;
using Common.Adapter;
using Common.Enumerations;
using Common.IoC;
using Common.Logging;
using Core.API;
using Core.Extensions;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;

namespace App.Core.BackupAndRestore
{
    public class RestoreFile : IRestoreStrategy
    {
        private readonly IFile _file;

        private readonly IDirectory _directory;

        private readonly IRestoreFileDownloader _restoreFileDownloader;

        private readonly IErrorController _errorController;

        private readonly IWebExceptionFactory _webExceptionFactory;

        private readonly IRestoreProgress _restoreProgress;

        private readonly IRestorePathProvider _restorePathProvider;

        public RestoreFile(
            IDirectory directory,
            IFile file,
            IErrorController errorController,
            IWebExceptionFactory webExceptionFactory,
            IRestoreProgress restoreProgress,
            IRestoreFileDownloader restoreFileDownloader,
            IRestorePathProvider restorePathProvider)
        {
            _file = file;
            _errorController = errorController;
            _webExceptionFactory = webExceptionFactory;
            _restoreProgress = restoreProgress;
            _directory = directory;
            _restoreFileDownloader = restoreFileDownloader;
            _restorePathProvider = restorePathProvider;
        }

        public async Task Restore(
            CancellationToken ct,
            RestoreItem restoreItem,
            string restoreBasePath)
        {
            // A null result means the download raised an error that was recorded and not rethrown,
            // or that the downloader returned null. The item is then not placed, and IsRestored
            // keeps whatever the error handling set.
            var tempPath = await TryDownloadFileToTempFolder(ct, restoreItem, restoreBasePath);

            if (DownloadFailed(tempPath))
                return;

            RestoreFileToRestorePaths(restoreItem, restoreBasePath, tempPath);

            // Set even if some paths failed with a recorded, non-rethrown error, because those
            // failures are handled per path.
            restoreItem.IsRestored = true;
        }

        private void RestoreFileToRestorePaths(
            RestoreItem restoreItem,
            string restoreBasePath,
            string tempPath)
        {
            var totalRestorePaths = restoreItem.RelativeRestorePaths.Count;
            // Counting from 1 lets IsFirstRestorePath and IsLastRestorePath compare directly: with
            // three paths, paths 1 and 2 are copied and path 3 is moved.
            var counter = 1;

            foreach (var relativeRestorePath in restoreItem.RelativeRestorePaths)
            {
                var restorePath = _restorePathProvider.GetFileRestorePath(relativeRestorePath, restoreBasePath);

                HandleFileRestoreWithErrorHandling(tempPath, restorePath, counter, totalRestorePaths);
                // Progress is reported even when the path failed with a recorded, swallowed error.
                // For a 100-byte item with three paths this adds 3 files and 200 bytes, since the
                // first path adds no bytes.
                ReportFileProgress(restoreItem.SizeInBytes, IsFirstRestorePath(counter));

                counter++;
            }
        }

        /// <summary>
        /// Path, security, I/O and access errors are recorded and the loop moves on to the next
        /// path. Disk space errors and any other error are recorded and rethrown, which stops the
        /// remaining paths.
        /// </summary>
        private void HandleFileRestoreWithErrorHandling(string tempPath, string restorePath, int counter, int totalRestorePaths)
        {
            // PathTooLongException derives from IOException, so its catch must stay before the
            // IOException one or it would be reported as FileIsLocked.
            try
            {
                var isLastRestorePath = IsLastRestorePath(counter, totalRestorePaths);

                HandleFileRestore(tempPath, restorePath, isLastRestorePath);
            }
            catch (PathTooLongException)
            {
                AddRestoreError(OperationExecutionError.PathTooLong, restorePath);
                return;
            }
            catch (System.Security.SecurityException)
            {
                AddRestoreError(OperationExecutionError.AccessDenied, restorePath);
                return;
            }
            catch (IOException)
            {
                AddRestoreError(OperationExecutionError.FileIsLocked, restorePath);
                return;
            }
            catch (UnauthorizedAccessException)
            {
                AddRestoreError(OperationExecutionError.AccessDenied, restorePath);
                return;
            }
            catch (Common.Exceptions.InsufficientDiskSpaceException)
            {
                AddRestoreError(OperationExecutionError.InsufficientDiscSpace, restorePath);
                throw;
            }
            catch (Exception ex)
            {
                // The failing path is attached to the exception's Data so it travels with the
                // rethrown error.
                ex.Data["restorePath"] = restorePath;
                AddRestoreError(OperationExecutionError.Unknown, restorePath);
                throw;
            }
        }

        private static bool DownloadFailed(string tempPath)
        {
            return tempPath == null;
        }

        private async Task<string> TryDownloadFileToTempFolder(
            CancellationToken ct,
            RestoreItem restoreItem,
            string restoreBasePath)
        {
            // Stays null when a recorded error is swallowed below, which Restore reads as a failed
            // download.
            var tempPath = default(string);

            try
            {
                var tempFolderPath = Path.Combine(restoreBasePath, ".cache");

                tempPath = await _restoreFileDownloader.DownloadFile(ct, restoreItem, tempFolderPath);
            }
            catch (WebException ex)
            {
                // The WebException is rewrapped and turned into an API exception, and its API
                // error is translated to an execution error. That error is recorded for every
                // restore path before the exception aborts the restore.
                var existingException = _webExceptionFactory.NewWebException(ex);
                var apiException = existingException.ToApiException();
                var operationExecutionError = apiException.ApiError.ToOperationExecutionError();

                AddRestoreErrors(operationExecutionError, restoreBasePath, restoreItem.RelativeRestorePaths);
                throw;
            }
            catch (SocketException)
            {
                const OperationExecutionError operationExecutionError = OperationExecutionError.InternetConnectionFailed;

                AddRestoreErrors(operationExecutionError, restoreBasePath, restoreItem.RelativeRestorePaths);
                throw;
            }
            catch (PathTooLongException)
            {
                const OperationExecutionError operationExecutionError = OperationExecutionError.PathTooLong;

                // Local path, security, I/O and access failures are treated as unsolvable for this
                // item: it is marked done, counted in progress and skipped while the restore
                // continues.
                ProcessUnsolvableItemError(operationExecutionError, restoreBasePath, restoreItem);
            }
            catch (System.Security.SecurityException)
            {
                const OperationExecutionError operationExecutionError = OperationExecutionError.AccessDenied;

                ProcessUnsolvableItemError(operationExecutionError, restoreBasePath, restoreItem);
            }
            catch (IOException)
            {
                const OperationExecutionError operationExecutionError = OperationExecutionError.FileIsLocked;

                ProcessUnsolvableItemError(operationExecutionError, restoreBasePath, restoreItem);
            }
            catch (UnauthorizedAccessException)
            {
                const OperationExecutionError operationExecutionError = OperationExecutionError.AccessDenied;

                ProcessUnsolvableItemError(operationExecutionError, restoreBasePath, restoreItem);
            }
            catch (Common.Exceptions.InsufficientDiskSpaceException)
            {
                const OperationExecutionError operationExecutionError = OperationExecutionError.InsufficientDiscSpace;

                // Disk space gets the same bookkeeping as the local failures above but is still
                // rethrown, ending the restore.
                ProcessUnsolvableItemError(operationExecutionError, restoreBasePath, restoreItem);
                throw;
            }
            catch (Common.Exceptions.DownloadFileFailedException)
            {
                const OperationExecutionError operationExecutionError = OperationExecutionError.InternetConnectionFailed;

                // Unlike the local failures, a failed download records errors but neither marks
                // the item restored nor reports progress, and null is returned.
                AddRestoreErrors(operationExecutionError, restoreBasePath, restoreItem.RelativeRestorePaths);
            }
            catch (TimeoutException)
            {
                // No need to set "IsRestored", we are aborting the whole restore process.
                throw;
            }
            catch (OperationCanceledException)
            {
                // No need to set "IsRestored", we are aborting the whole restore process.
                throw;
            }
            catch
            {
                // Anything not matched above is recorded as Unknown for every path and rethrown.
                const OperationExecutionError operationExecutionError = OperationExecutionError.Unknown;

                AddRestoreErrors(operationExecutionError, restoreBasePath, restoreItem.RelativeRestorePaths);
                throw;
            }

            return tempPath;
        }

        private void ProcessUnsolvableItemError(OperationExecutionError operationExecutionError, string restoreBasePath, RestoreItem restoreItem)
        {
            // All restore paths are counted as files at once, and no bytes are added.
            ReportFileProgressForDownloadError(restoreItem.RelativeRestorePaths.Count);

            // IsRestored is set although nothing was written, so here the flag means the item was
            // dealt with, not that it succeeded.
            restoreItem.IsRestored = true;

            AddRestoreErrors(operationExecutionError, restoreBasePath, restoreItem.RelativeRestorePaths);
        }

        private void AddRestoreErrors(
            OperationExecutionError operationExecutionError,
            string restoreBasePath,
            IEnumerable<string> relativeRestorePaths)
        {
            foreach (var relativeRestorePath in relativeRestorePaths)
            {
                // Reported paths are built with Path.Combine from the base and relative path, not
                // through the restore path provider used for the actual writes.
                var finalPath = Path.Combine(restoreBasePath, relativeRestorePath);

                AddRestoreError(operationExecutionError, finalPath);
            }
        }

        private void AddRestoreError(OperationExecutionError operationExecutionError, string finalPath)
        {
            _errorController.AddRestoreError(operationExecutionError, finalPath);
        }

        private void ReportFileProgress(long fileSize, bool isFirstRestorePath)
        {
            // Bytes are skipped only for the first path; each later path adds the whole file size.
            if (!isFirstRestorePath)
                _restoreProgress.AddByteProgress(fileSize);

            _restoreProgress.AddFileProgress(1);
            _restoreProgress.Report();
        }

        private void ReportFileProgressForDownloadError(int numberOfRestorePaths)
        {
            _restoreProgress.AddFileProgress(numberOfRestorePaths);
            _restoreProgress.Report();
        }

        private void HandleFileRestore(string tempPath, string restorePath, bool isLastRestorePath)
        {
            GuardPathTooLongAndEnsureParentDirectory(restorePath);

            // The move must come last because it removes the temporary file that the earlier
            // copies read from; the copies pass overwrite false.
            if (isLastRestorePath)
                _file.Move(tempPath, restorePath);
            else
                _file.Copy(tempPath, restorePath, false);
        }

        private static bool IsLastRestorePath(int counter, int totalRestorePaths)
        {
            return counter == totalRestorePaths;
        }

        private static bool IsFirstRestorePath(int counter)
        {
            return counter == 1;
        }

        private void GuardPathTooLongAndEnsureParentDirectory(string restorePath)
        {
            // The parent directory is created before the copy or move so that the target folder
            // exists.
            var info = _directory.GetParent(restorePath);

            _directory.CreateDirectory(info.FullName);
        }
    }
}
