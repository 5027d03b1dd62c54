/*
 * Writes one backed-up calendar to disk as an .ics file during a restore. Restore resolves a
 * unique file path under the restore folder's Calendars directory, creates the parent directory
 * and writes the item's iCalendar text. It then reports one file and its byte size to the shared
 * progress tracker and marks the item restored. File system failures become restore error codes on
 * the error controller; most are recorded and swallowed, while a full disk or an unexpected
 * exception is recorded and rethrown.
 */
using App.Core.BackupAndRestore.Calendars.Common;
using App.Core.BackupAndRestore.ErrorHandling;
using Common.Adapter;
using Common.Enumerations;
using Common.Exceptions;
using System;
using System.IO;
using System.Security;
using System.Threading;
using System.Threading.Tasks;

namespace App.Core.BackupAndRestore
{
    public class RestoreCalendars : IRestoreStrategy
    {
        private readonly IRestoreProgress _restoreProgress;
        private readonly IFile _file;
        private readonly IPath _path;
        private readonly IDirectory _directory;
        private readonly IErrorController _errorController;
        private readonly IRestorePathProvider _restorePathProvider;

        public RestoreCalendars(IRestoreProgress restoreProgress, IFile file, IDirectory directory, IErrorController errorController, IRestorePathProvider restorePathProvider, IPath path)
        {
            _restoreProgress = restoreProgress;
            _file = file;
            _directory = directory;
            _errorController = errorController;
            _restorePathProvider = restorePathProvider;
            _path = path;
        }

        /// <summary>
        /// Cancellation is checked once, before any work. Items without a Calendar are skipped with
        /// no file and no progress, and IsRestored stays unchanged. The already-completed task
        /// wraps false for a skip and true otherwise.
        /// </summary>
        public Task Restore(CancellationToken ct, RestoreItem restoreItem, string restoreBasePath)
        {
            ct.ThrowIfCancellationRequested();

            if (CannotRestoreCalendars(restoreItem))
            {
                return Task.FromResult(false);
            }

            string restorePath = _restorePathProvider.GetCalendarRestorePath(restoreItem.Calendar, restoreBasePath);
            // This runs before progress reporting, so a swallowed write error still counts the
            // item toward file and byte progress and still marks it restored; a rethrown error
            // skips both.
            RestoreWithErrorHandling(restoreItem, restorePath);
            ReportProgress(restoreItem);

            restoreItem.IsRestored = true;

            return Task.FromResult(true);
        }

        private void RestoreWithErrorHandling(RestoreItem restoreItem, string restorePath)
        {
            try
            {
                Restore(restoreItem, restorePath);
            }
            catch (PathTooLongException)
            {
                // PathTooLongException derives from IOException, so this clause must stay ahead of
                // the IOException one to keep its own error code.
                AddRestoreError(OperationExecutionError.PathTooLong, restorePath);
            }
            catch (SecurityException)
            {
                AddRestoreError(OperationExecutionError.AccessDenied, restorePath);
            }
            catch (IOException)
            {
                AddRestoreError(OperationExecutionError.DiskError, restorePath);
            }
            catch (UnauthorizedAccessException)
            {
                AddRestoreError(OperationExecutionError.AccessDenied, restorePath);
            }
            catch (InsufficientDiskSpaceException)
            {
                AddRestoreError(OperationExecutionError.InsufficientDiscSpace, restorePath);
                // Recorded and then rethrown, so unlike the cases above it reaches the caller of
                // Restore.
                throw;
            }
            catch (Exception exception)
            {
                // The target path is attached to the exception's Data so whoever handles the
                // rethrow can see which file failed.
                exception.Data["restorePath"] = restorePath;
                AddRestoreError(OperationExecutionError.Unknown, restorePath);
                throw;
            }
        }

        private void ReportProgress(RestoreItem restoreItem)
        {
            _restoreProgress.AddFileProgress(1);
            _restoreProgress.AddByteProgress(restoreItem.SizeInBytes);
            _restoreProgress.Report();
        }

        private void AddRestoreError(OperationExecutionError operationExecutionError, string finalPath)
        {
            _errorController.AddRestoreError(operationExecutionError, finalPath);
        }

        private void Restore(RestoreItem restoreItem, string restorePath)
        {
            // Creating the parent first lets the write succeed when the Calendars folder does not
            // exist yet.
            EnsureParentDirectory(restorePath);
            _file.WriteAllText(restorePath, restoreItem.ICalText);
        }

        private void EnsureParentDirectory(string restorePath)
        {
            string parentDirectory = _path.GetDirectoryName(restorePath);
            _directory.CreateDirectory(parentDirectory);
        }

        private static bool CannotRestoreCalendars(RestoreItem restoreItem)
        {
            return restoreItem.Calendar == null;
        }
    }
}
