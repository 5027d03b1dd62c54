using Common.Enumerations;

namespace Sync.SyncEngine
{
    /// <summary>
    /// The two kinds of sync errors. A transient one (a locked file, a service that didn't answer, a
    /// transfer that broke off) goes away by itself, so the sync worker retries it and the user is
    /// not told. Every other error needs the user to act and is shown in the error log and flyout.
    /// </summary>
    public partial class SyncErrorController
    {
        private static bool IsResolvableBySyncWorker(OperationExecutionError error)
        {
            return error is OperationExecutionError.FileIsLocked
                or OperationExecutionError.ServiceNotAvailable
                or OperationExecutionError.NotFound
                or OperationExecutionError.Conflict
                or OperationExecutionError.BadRequest
                or OperationExecutionError.DeleteException
                or OperationExecutionError.DownloadFileException
                or OperationExecutionError.UploadFileException
                or OperationExecutionError.RenameMoveException
                or OperationExecutionError.Unknown
                or OperationExecutionError.SyncFailedForUnidentifiableReason
                or OperationExecutionError.LocalFileNotFound
                or OperationExecutionError.LocalDirectoryNotFound
                or OperationExecutionError.LocalIoException;
        }

        private static bool ViaErrorLogAndFlyout(OperationExecutionError error)
        {
            return !IsResolvableBySyncWorker(error) && !ViaFlyoutOnly(error);
        }
    }
}
