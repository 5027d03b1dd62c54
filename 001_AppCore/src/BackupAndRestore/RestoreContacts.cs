/*
 * Writes one backed-up contact to disk as a vCard file during a restore. Restore resolves a unique
 * path under the restore folder's Contacts directory, creates the parent directory and writes the
 * vCard text encoded as Windows-1252. It then adds one file and the item's byte size to the shared
 * progress and marks it restored. Disk, path and permission failures become restore error codes
 * and are swallowed so the next item can proceed; a full disk or any unexpected exception is
 * recorded and rethrown.
 */
using App.Core.BackupAndRestore.Calendars.Common;
using App.Core.BackupAndRestore.Contacts.Common;
using App.Core.BackupAndRestore.ErrorHandling;
using Common.Adapter;
using Common.Enumerations;
using Common.Exceptions;
using System;
using System.IO;
using System.Security;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using static SQLite.SQLite3;

namespace App.Core.BackupAndRestore
{
    public class RestoreContacts : IRestoreStrategy
    {
        private readonly IRestorePathProvider _restorePathProvider;
        private readonly IFile _file;
        private readonly IPath _path;
        private readonly IDirectory _directory;
        private readonly IRestoreProgress _restoreProgress;
        private readonly IErrorController _errorController;

        public RestoreContacts(IRestorePathProvider restorePathProvider, IFile file, IDirectory directory, IRestoreProgress restoreProgress, IErrorController errorController, IPath path)
        {
            _restorePathProvider = restorePathProvider;
            _file = file;
            _directory = directory;
            _restoreProgress = restoreProgress;
            _errorController = errorController;
            _path = path;
        }

        /// <summary>
        /// Cancellation is checked only here, before any work. Items whose Contact is null are
        /// skipped with no file and no progress, IsRestored is left unchanged, and the completed
        /// task wraps false instead of true.
        /// </summary>
        public Task Restore(CancellationToken ct, RestoreItem restoreItem, string restoreBasePath)
        {
            ct.ThrowIfCancellationRequested();

            if (CannotRestoreContacts(restoreItem))
            {
                return Task.FromResult(false);
            }

            string restorePath = _restorePathProvider.GetContactRestorePath(restoreItem.Contact, restoreBasePath);
            // Progress and IsRestored follow even when a swallowed error stopped the write; only a
            // rethrown exception skips them.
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
                // Kept before the IOException clause because PathTooLongException is a subclass of
                // it.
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
                // Unlike the swallowed cases, this one propagates out of Restore to its caller.
                throw;
            }
            catch (Exception exception)
            {
                // Tags the exception with the failing path before it escapes, for whoever logs it.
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
            EnsureParentDirectory(restorePath);
            // Taking code page 1252 from CodePagesEncodingProvider.Instance works without
            // registering the provider, which .NET Core needs for code pages beyond its built-in
            // encodings.
            _file.WriteAllBytes(restorePath, CodePagesEncodingProvider.Instance.GetEncoding(1252).GetBytes(restoreItem.VCardText));
        }

        private void EnsureParentDirectory(string restorePath)
        {
            string parentDirectory = _path.GetDirectoryName(restorePath);
            _directory.CreateDirectory(parentDirectory);
        }

        private static bool CannotRestoreContacts(RestoreItem restoreItem)
        {
            return restoreItem.Contact == null;
        }
    }
}
