/*
 * Backs up a single item to remote storage and turns each failure into either a recorded backup
 * error or a thrown exception. Execute sends files to a create or continued-upload path and
 * directories to a create path. Only when that path ends without entering a catch block does it
 * add the item to the remote file list and update the backup metadata. Deletions work in two
 * steps: PrepareDeletion drops an item from the file list and marks its path, and CommitDeletes
 * later commits the file list, the metadata and the marked deletions together. All per-path errors
 * are collected through the shared error controller.
 */
using System;
using System.IO;
using System.Net;
using System.Security;
using System.Threading;
using System.Threading.Tasks;
using App.Core.BackupAndRestore.ErrorHandling;
using Common.Adapter;
using Common.Enumerations;
using Common.Exceptions;
using Core.API;
using Core.Extensions;

namespace App.Core.BackupAndRestore;

public class BackupItemExecutor : IBackupItemExecutor
{
    private readonly IRemoteCreator _remoteCreator;
    private readonly IRemoteDeletor _remoteDeletor;
    private readonly IRemoteFilesJson _remoteFilesJson;
    private readonly IRemoteBackupJson _remoteBackupJson;
    private readonly IErrorController _errorController;
    private readonly IWebExceptionFactory _webExceptionFactory;
    private readonly IActiveUploadManager _activeUploadManager;
    private readonly IDirectoryInfoFactory _directoryInfoFactory;

    public BackupItemExecutor(IRemoteCreator remoteCreator, IRemoteDeletor remoteDeletor, IRemoteFilesJson remoteFilesJson, IRemoteBackupJson remoteBackupJson, IErrorController errorController, IWebExceptionFactory webExceptionFactory, IActiveUploadManager activeUploadManager, IDirectoryInfoFactory directoryInfoFactory)
    {
        _remoteCreator = remoteCreator;
        _remoteDeletor = remoteDeletor;
        _remoteFilesJson = remoteFilesJson;
        _remoteBackupJson = remoteBackupJson;
        _errorController = errorController;
        _webExceptionFactory = webExceptionFactory;
        _activeUploadManager = activeUploadManager;
        _directoryInfoFactory = directoryInfoFactory;
    }

   /// <summary>
   /// Directory items whose path is too long are skipped with no recorded error and never reach the
   /// file list. A NotSupportedException from an unhandled action is not caught by any of the
   /// handlers below and reaches the caller.
   /// </summary>
   public async Task Execute(CancellationToken ct, BackupItem backupItem)
    {
        try
        {
            if (backupItem.FileSystemType == FileSystemType.File)
            {
                await HandleFile(ct, backupItem);
            }
            else
            {
                if (IsDirPathTooLong(backupItem.LocalPath))
                {
                    return;
                }

                await HandleDir(backupItem);
            }
        }
        catch (InsufficientStorageException)
        {
            //Handle when the drive where data is backed up is full
            _errorController.AddBackupError(OperationExecutionError.InsufficientStorage, backupItem.LocalPath);
            // The error is recorded first and then rethrown as an API error with HTTP status 507,
            // so the path is listed as failed and the failure is also reported upward.
            throw new ApiException {ApiError = ApiErrorState.InsufficientStorage, HttpStatusCode = 507};
        }
        catch (WebException e)
        {
            var apiException = _webExceptionFactory.NewWebException(e).ToApiException();
            var operationExecutionError = apiException.ApiError.ToOperationExecutionError();

            // Service-unavailable errors are rethrown as the converted API exception without being
            // recorded against this path. A cancel returns quietly, which also skips the file list
            // update at the end of the method.
            if (IsFatalError(operationExecutionError))
            {
                throw apiException;
            }

            if (operationExecutionError == OperationExecutionError.Cancel)
            {
                return;
            }
            // Any other web error is recorded and then rethrown wrapped in a BackupException that
            // keeps the original WebException as its inner exception.
            _errorController.AddBackupError(operationExecutionError, backupItem.LocalPath);
            throw new BackupException($"Failed to backup {backupItem.LocalPath}: {operationExecutionError}", e);
        }
        catch (UploadFileFailedException e)
        {
            // Each local file problem is recorded and returns early, so the item is not added to
            // the remote file list; a missing file is skipped with no error. Any other failure is
            // recorded with the error the upload reported.
            var innerException = e.InnerException;

            // Case order matters: FileNotFoundException and PathTooLongException both derive from
            // IOException, so they must be tested before the IOException case, or they would be
            // reported as DriveNotReady.
            switch (innerException)
            {
                case System.IO.FileNotFoundException:
                    return;
                case PathTooLongException:
                    _errorController.AddBackupError(OperationExecutionError.PathTooLong, backupItem.LocalPath);
                    return;
                case System.IO.IOException:
                    _errorController.AddBackupError(OperationExecutionError.DriveNotReady, backupItem.LocalPath);
                    return;
                case SecurityException:
                    _errorController.AddBackupError(OperationExecutionError.AccessDenied, backupItem.LocalPath);
                    return;
                case System.UnauthorizedAccessException:
                    _errorController.AddBackupError(OperationExecutionError.AccessDenied, backupItem.LocalPath);
                    return;
                default:
                    _errorController.AddBackupError(e.Error, backupItem.LocalPath);
                    return;
            }
        }

        // Reached on success only; the file list is updated before the metadata that describes it.
        await _remoteFilesJson.Add(backupItem);
        await _remoteBackupJson.UpdateFileMetaData();
    }

    /// <summary>
    /// Only ServiceNotAvailable counts as fatal, and Execute rethrows it unchanged.
    /// </summary>
    private static bool IsFatalError(OperationExecutionError operationExecutionError) => operationExecutionError == OperationExecutionError.ServiceNotAvailable;

    /// <summary>
    /// The file list is committed first, then the metadata describing it is refreshed, and only
    /// after that are the paths marked by PrepareDeletion committed through the deletor.
    /// </summary>
    public async Task CommitDeletes()
    {
        await _remoteFilesJson.Commit();
        await _remoteBackupJson.UpdateFileMetaData();
        await _remoteDeletor.Commit();
    }
    
    /// <summary>
    /// Create and Update share the same CreateFile call, ContinueUpload resumes through the active
    /// upload manager, and any other action throws NotSupportedException.
    /// </summary>
    private async Task HandleFile(CancellationToken ct, BackupItem backupItem)
    {
        switch (backupItem.Action)
        {
            case BackupAction.Create:
            case BackupAction.Update:
                await HandleFileCreate(ct, backupItem);
                break;
            case BackupAction.ContinueUpload:
                await HandleFileUploadContinuation(ct, backupItem);
                break;
            default:
                throw new NotSupportedException(backupItem.Action.ToString());
        }
    }

    private async Task HandleFileCreate(CancellationToken ct, BackupItem backupItem)
    {
        await _remoteCreator.CreateFile(backupItem, ct);
    }

    private async Task HandleFileUploadContinuation(CancellationToken ct, BackupItem backupItem)
    {
        await _activeUploadManager.ContinueActiveUpload(ct, backupItem);
    }

    /// <summary>
    /// Directories support only the Create action; any other action throws NotSupportedException.
    /// </summary>
    private async Task HandleDir(BackupItem backupItem)
    {
        if (backupItem.Action != BackupAction.Create)
        {
            throw new NotSupportedException(backupItem.Action.ToString());
        }

        await HandleDirectoryCreate(backupItem);
    }

    /// <summary>
    /// Reading FullName acts as the probe: a PathTooLongException means the path is too long and
    /// returns true. Any other exception from the factory is not caught here and propagates out of
    /// Execute.
    /// </summary>
    private bool IsDirPathTooLong(string path)
    {
        try
        {
            _ = _directoryInfoFactory.NewDirectoryInfo(path).FullName;
            return false;
        }
        catch (PathTooLongException)
        {
            return true;
        }
    }

    private async Task HandleDirectoryCreate(BackupItem backupItem)
    {
        await _remoteCreator.CreateDir(backupItem.LocalPath);
    }

    /// <summary>
    /// Both changes are only staged here; CommitDeletes commits them together.
    /// </summary>
    public void PrepareDeletion(BackupItem backupItem)
    {
        _remoteFilesJson.RemoveWithoutUpload(backupItem);
        _remoteDeletor.MarkForDeletion(backupItem.LocalPath);
    }
}
