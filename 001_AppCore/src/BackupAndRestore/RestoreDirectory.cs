/*
 * Recreates the folder entries of one restore item under the restore base path. Each relative path
 * is combined with the base and rejected with an AccessDenied error if it resolves outside the
 * base; otherwise the folder is created. Known file system errors are recorded per path and the
 * loop continues, while an unexpected one is recorded and rethrown.
 */
using App.Core.BackupAndRestore.ErrorHandling;
using Common.Adapter;
using Common.Enumerations;
using System;
using System.IO;
using System.Security;
using System.Threading;
using System.Threading.Tasks;

namespace App.Core.BackupAndRestore
{
    public class RestoreDirectory : IRestoreStrategy
    {
        private readonly IDirectory _directory;
        private readonly IErrorController _errorController;

        public RestoreDirectory(IDirectory directory, IErrorController errorController)
        {
            _directory = directory;
            _errorController = errorController;
        }

        /// <summary>
        /// There is no cancellation check and no progress reporting. The item is marked restored
        /// even when some or all of its paths were rejected or failed.
        /// </summary>
        public Task Restore(CancellationToken ct, RestoreItem restoreItem, string restoreBasePath)
        {
            foreach (string relativeRestorePath in restoreItem.RelativeRestorePaths)
            {
                // Path.Combine returns the second argument alone when it is rooted, so an absolute
                // path here is caught by the containment check below.
                string restorePath = Path.Combine(restoreBasePath, relativeRestorePath);
                if (!IsInsideBasePath(restorePath, restoreBasePath))
                {
                    AddRestoreError(OperationExecutionError.AccessDenied, restorePath);
                    continue;
                }

                CreateDirectory(restorePath);
            }

            restoreItem.IsRestored = true;

            return Task.FromResult(0);
        }

        private void CreateDirectory(string restorePath)
        {
            try
            {
                _directory.CreateDirectory(restorePath);
            }
            catch (PathTooLongException)
            {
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
            catch
            {
                AddRestoreError(OperationExecutionError.Unknown, restorePath);
                throw;
            }
        }

        private void AddRestoreError(OperationExecutionError error, string finalPath)
        {
            _errorController.AddRestoreError(error, finalPath);
        }

        private static bool IsInsideBasePath(string path, string basePath)
        {
            // Both paths are made absolute, resolving .. segments, and given exactly one trailing
            // separator, so base C:\R matches C:\R\a but not C:\R2. A null or empty base means the
            // current directory, and the comparison ignores case.
            string fullBasePath = Path.TrimEndingDirectorySeparator(Path.GetFullPath(string.IsNullOrEmpty(basePath) ? "." : basePath)) + Path.DirectorySeparatorChar;
            string fullPath = Path.TrimEndingDirectorySeparator(Path.GetFullPath(path)) + Path.DirectorySeparatorChar;
            return fullPath.StartsWith(fullBasePath, StringComparison.OrdinalIgnoreCase);
        }
    }
}
