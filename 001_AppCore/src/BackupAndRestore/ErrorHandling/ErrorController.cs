/*
 * Collects errors from backup and restore runs in two separate lists that callers can add to,
 * check, read and clear. Backup errors skip duplicates, while restore errors keep only the topmost
 * failing path. The getters return the live lists, so a reset also empties a list that a caller
 * still holds.
 */
using Common.Enumerations;

namespace App.Core.BackupAndRestore.ErrorHandling;

public class ErrorController : IErrorController
{
    private readonly List<BackupErrorItem> _backupErrors = [];
    private readonly List<BackupErrorItem> _restoreErrors = [];

    public bool HasBackupErrors => _backupErrors.Any();

    public bool HasRestoreErrors => _restoreErrors.Any();

    public void AddBackupError(OperationExecutionError operationExecutionError, string localPath)
    {
        var errorItem = new BackupErrorItem
        {
            OperationExecutionError = operationExecutionError,
            LocalPath = localPath,
        };
        // Contains relies on BackupErrorItem's equality, so whether two items with the same error
        // and path count as duplicates depends on how that type defines equality.
        if (_backupErrors.Contains(errorItem))
        {
            return;
        }
        
        _backupErrors.Add(errorItem);
    }

    public List<BackupErrorItem> GetBackupErrors()
    {
        return _backupErrors;
    }

    public void ResetBackupErrors()
    {
        _backupErrors.Clear();
    }

    public void AddRestoreError(OperationExecutionError operationExecutionError, string localPath)
    {
        var itemToAdd = new BackupErrorItem()
        {
            OperationExecutionError = operationExecutionError,
            LocalPath = localPath,
        };

        // A path at or below a recorded one is dropped. Once "C:\a" is recorded, "C:\a\b.txt" is
        // dropped but "C:\a2" is not, so only the topmost failing path is kept.
        if (_restoreErrors.Any(errorItem => IsSameOrBeneath(itemToAdd.LocalPath, errorItem.LocalPath)))
        {
            return;
        }

        _restoreErrors.Add(itemToAdd);
    }

    public List<BackupErrorItem> GetRestoreErrors()
    {
        return _restoreErrors;
    }

    public void ResetRestoreErrors()
    {
        _restoreErrors.Clear();
    }

    private static bool IsSameOrBeneath(string path, string recordedPath)
    {
        if (path == recordedPath)
        {
            return true;
        }

        // Trailing separators are trimmed so "C:\a\" and "C:\a" behave alike. Either separator
        // after the root counts, so "C:\a/b" is beneath "C:\a".
        var root = recordedPath.TrimEnd('\\', '/');
        return path.StartsWith(root + '\\') || path.StartsWith(root + '/');
    }
}
