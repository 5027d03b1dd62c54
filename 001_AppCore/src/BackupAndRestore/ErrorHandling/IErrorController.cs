/*
 * Keeps backup errors and restore errors apart, each error paired with the local path it concerns.
 * Each side has its own add, get, has and reset members. Both sides return BackupErrorItem lists.
 */
using Common.Enumerations;
using System.Collections.Generic;

namespace App.Core.BackupAndRestore.ErrorHandling
{
    public interface IErrorController
    {
        void AddBackupError(OperationExecutionError operationExecutionError, string localPath);

        List<BackupErrorItem> GetBackupErrors();

        bool HasBackupErrors { get; }

        void ResetBackupErrors();

        void AddRestoreError(OperationExecutionError operationExecutionError, string localPath);

        List<BackupErrorItem> GetRestoreErrors();

        bool HasRestoreErrors { get; }

        void ResetRestoreErrors();

    }
}
