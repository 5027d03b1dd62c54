/*
 * Chooses and runs the sync action for one file whose size or Chash may differ across its API,
 * cloud and local records. HandleFile reloads the cloud and local records by Pid and first resumes
 * any download or upload left pending on the cloud record. It then uses the comparer's three
 * results to pick one of five outcomes: a record-only update, no action, a conflict copy, a
 * remote-to-local modify or a local-to-remote modify. The two action methods wrap the transfer
 * services and turn most exceptions into a Failed result plus an entry in the sync error
 * controller. Cancellation is rethrown, and a timeout becomes an ApiException with
 * ServiceNotAvailable.
 */
using Core.API;
using Core.Services;
using Microsoft.Extensions.Logging;
using Sync.SyncEngine;
using Sync.Synchronization;
using Sync.SyncTemplates;
using Common.Enumerations;
using Common.Extensions;
using Common.DB.Models;
using Core.Extensions;
using Crypt;
using Sync.Persistence;
using ApiException = Core.API.ApiException;
using InsufficientStorageException = Core.API.InsufficientStorageException;
using WebException = System.Net.WebException;
using DownloadFileFailedException = Common.Exceptions.DownloadFileFailedException;
using MoveCachedFileFailedException = Common.Exceptions.MoveCachedFileFailedException;
using UploadFileFailedException = Common.Exceptions.UploadFileFailedException;
using FileChangedLocallyDuringR2LModifyException = Sync.Synchronization.SyncTemplates.FileChangedLocallyDuringR2LModifyException;
using Sync.Synchronization.SyncEngine;
using ILogger = Common.Logging.ILogger;
using ISyncEventManager = Sync.Synchronization.SyncEngine.ISyncEventManager;

namespace Sync.Services;

public class SizeChashFileService : ISizeChashFileService
{
    private readonly IConflictSolver _conflictSolver;

    private readonly IHashSyncService _hashSyncService;

    private readonly ILocalToRemoteService _localToRemoteService;

    private readonly ILogger _logger;

    private readonly IRemoteToLocalService _remoteToLocalService;

    private readonly IShellItemService _shellItemService;

    private readonly ISizeAndChashComparer _sizeAndChashComparer;

    private readonly ISyncDataStore _syncDataStore;

    private readonly ISyncErrorController _syncErrorController;

    private readonly ISyncEventManager _syncEventManager;

    private readonly IWebExceptionAnalyzer _webExceptionAnalyzer;

    public SizeChashFileService(
        ILogger logger,
        ISyncDataStore syncDataStore,
        IShellItemService shellItemService,
        IRemoteToLocalService remoteToLocalService,
        ILocalToRemoteService localToRemoteService,
        IHashSyncService hashSyncService,
        ISyncEventManager syncEventManager,
        ISyncErrorController syncErrorController,
        IWebExceptionAnalyzer webExceptionAnalyzer,
        ISizeAndChashComparer sizeAndChashComparer,
        IConflictSolver conflictSolver)
    {
        _logger = logger;
        _syncDataStore = syncDataStore;
        _shellItemService = shellItemService;
        _remoteToLocalService = remoteToLocalService;
        _localToRemoteService = localToRemoteService;
        _hashSyncService = hashSyncService;
        _syncEventManager = syncEventManager;
        _syncErrorController = syncErrorController;
        _webExceptionAnalyzer = webExceptionAnalyzer;
        _sizeAndChashComparer = sizeAndChashComparer;
        _conflictSolver = conflictSolver;
    }

    public async Task<SyncOperationResult> HandleFile(SyncPassWorkItem item, CancellationToken ct)
    {
        var syncOperationResult = new SyncOperationResult();
        var pid = item.ApiMember.Pid;

        // Both records are replaced with fresh store lookups, so any values the caller put on the
        // item are ignored.
        item.CloudMember = _syncDataStore.FindCloudByPid(pid);
        item.LocalMember = _syncDataStore.FindLocalByPid(pid);

        if (item.LocalMember == null)
        {
            _logger.Warn("SizeChashFileService: Setting LocalMember to null for SyncPassWorkItem {0}", item);
            // A missing local record fails the item without adding an entry to the error
            // controller.
            return GenerateServiceResultError();
        }

        // Pending transfers are checked before any comparison, so an interrupted transfer is
        // resumed whatever the sizes and Chash currently say.
        if (ShouldContinueDownload(item.CloudMember))
        {
            // LocalMember is not null here, as the null case returned above before this line and
            // the comparisons below.
            _logger.Info("R2LModify continue download for '" + item.LocalMember.Name + "'");
            _syncEventManager.RaiseSyncDownloading();
            return await R2LModifyAction(item, ct);
        }

        if (ShouldContinueUpload(item.CloudMember))
        {
            _logger.Info("L2RModify continue upload for '" + item.LocalMember.Name + "'");
            _syncEventManager.RaiseSyncUploading();
            return await L2RModifyAction(item, ct);
        }

        // The three flags form a decision table, and the order of the checks below matters. For
        // example, if local and cloud differ and cloud and API differ but local equals API, both
        // sides already hold the same content, so only the cloud record is updated.
        var hasChangedLocally = _sizeAndChashComparer.FileChangedLocally(item.LocalMember, item.CloudMember);
        var hasChangedRemotely = _sizeAndChashComparer.FileChangedRemotely(item.ApiMember, item.CloudMember);
        var isLocalEqualApiMember = _sizeAndChashComparer.LocalSameAsApi(item.ApiMember, item.LocalMember);

        if (hasChangedLocally && hasChangedRemotely && isLocalEqualApiMember)
        {
            # region Same chash and size

            UpdateCloudMemberWithApi(item.CloudMember, item.ApiMember);
            # endregion
            return syncOperationResult;
        }

        if (!hasChangedLocally && !hasChangedRemotely)
        {
            # region No change in size and chash

            // Neither side changed, so the fresh result is returned with none of its fields set
            // here.
            return syncOperationResult;
            # endregion
        }

        // Both sides changed and local differs from API, which is treated as a conflict.
        if (hasChangedLocally && hasChangedRemotely)
        {
            # region Changed chash and size in local and remote

            _logger.Warn("Chash changed L!=C && C!=A for {0}, checking for conflict.", item.LocalMember.Name);
            try
            {
                _conflictSolver.RenameAndTriggerL2RCreation(item.LocalMember);
            }
            catch (ConflictSolvingException cse)
            {
                _logger.Info("Cannot proceed applying the file modification: " + cse.Message);

                // Only a ConflictSolvingException is recorded in the error controller; any other
                // exception below is just logged.
                _syncErrorController.AddError(OperationExecutionError.FailedToCreateConflictedCopy, item);
                return GenerateServiceResultError();
            }
            catch (Exception e)
            {
                _logger.Info("Failed HandleChangedSizeChash. Conflict copy cannot be created for {0}", item.LocalMember.Name, e);
                return GenerateServiceResultError();
            }

            _shellItemService.RefreshOverlayIconsByApiMember(item.ApiMember);
            // SkipSyncPass1 is set after the local file has been renamed and a local-to-remote
            // creation triggered.
            syncOperationResult.SkipSyncPass1 = true;

            return syncOperationResult;
            # endregion
        }


        // Here only the remote side changed, because the both-changed cases have already returned.
        if (hasChangedRemotely)
        {
            # region Changed chash and size in remote
            _syncEventManager.RaiseSyncDownloading();
            return await R2LModifyAction(item, ct);
            # endregion
        }

        // Here only the local side changed, the last case the earlier returns leave open.
        _syncEventManager.RaiseSyncUploading();
        return await L2RModifyAction(item, ct);
    }

    private void UpdateCloudMemberWithApi(CloudMember cloudMember, ApiMember apiMember)
    {
        cloudMember.Size = apiMember.Size;
        cloudMember.Chash = apiMember.Chash;
        // Mhash is recomputed after Size and Chash are assigned, so it reflects the new values;
        // ModificationTime is left as it was.
        cloudMember.Mhash = _hashSyncService.GetMhash(cloudMember);
        cloudMember.PendingTransferState = default;

        _syncDataStore.Update(cloudMember);
    }

    private static bool ShouldContinueUpload(CloudMember cloudMember)
    {
        return cloudMember.PendingTransferState == PendingTransferState.Upload;
    }

    private static bool ShouldContinueDownload(CloudMember cloudMember)
    {
        return cloudMember.PendingTransferState == PendingTransferState.Download;
    }

    /// <summary>
    /// The overlay icons are refreshed before the download starts. On success the result sets only
    /// IsMemberModified and leaves OperationExecutionResult unset.
    /// </summary>
    public async Task<SyncOperationResult> R2LModifyAction(SyncPassWorkItem item, CancellationToken ct)
    {
        try
        {
            _shellItemService.RefreshOverlayIconsByApiMember(item.ApiMember);
            await _remoteToLocalService.UpdateFileLocally(item.ApiMember, item.LocalMember, item.CloudMember, ct);

            return new SyncOperationResult
            {
                IsMemberModified = true
            };
        }
        catch (InsufficientStorageException e)
        {
            _logger.Error("R2LModify file '" + item.ApiMember.Pid + "' failed.", e);
            _syncErrorController.AddError(OperationExecutionError.InsufficientStorage, item);
            return GenerateServiceResultError();
        }
        catch (WebException we)
        {
            _logger.Error("R2LModify file '" + item.ApiMember.Pid + "' failed.", we);
            _syncErrorController.AddError(_webExceptionAnalyzer.ExtractOperationExecutionError(we), item);
            return GenerateServiceResultError();
        }
        catch (TimeoutException)
        {
            _logger.Error("Timeout Exception. Service is not available");
            // A timeout is turned into an ApiException that reaches the caller, with no entry in
            // the error controller.
            throw new ApiException { ApiError = ApiErrorState.ServiceNotAvailable };
        }
        catch (OperationCanceledException)
        {
            // Cancellation is caught before the general Exception handlers so it is rethrown and
            // never logged as a sync error.
            throw;
        }
        catch (DownloadFileFailedException dExc)
        {
            _logger.Error("R2LModify file '" + item.ApiMember.Pid + "' failed.", dExc);
            _syncErrorController.AddError(dExc.Error, item);
            return GenerateServiceResultError();
        }
        catch (MoveCachedFileFailedException mce)
        {
            _logger.Error("R2LModify file '" + item.LocalMember.Pid + "'.", mce);
            _syncErrorController.AddError(OperationExecutionError.DownloadFileException, item);
            return GenerateServiceResultError();
        }
        catch (FileChangedLocallyDuringR2LModifyException cle)
        {
            _logger.Info("R2LModify aborted because the file changed locally: " + cle.Message);

            // A file that changed locally during the download fails the item with SkipSyncPass1
            // set and records no error.
            return new SyncOperationResult
            {
                OperationExecutionResult = OperationExecutionResult.Failed,
                SkipSyncPass1 = true,
            };
        }
        catch (Exception e) when (e.IsSharingViolation())
        {
            _syncErrorController.AddError(OperationExecutionError.Unwritable, item);
            return GenerateServiceResultError();
        }
        catch (Exception e) when (e.IsInsufficientDiscSpace())
        {
            _syncErrorController.AddError(OperationExecutionError.InsufficientDiscSpace, item);
            return GenerateServiceResultError();
        }
        catch (Exception e)
        {
            _logger.Error("R2LModify file '" + item.LocalMember.Pid + "'.", e);
            _syncErrorController.AddError(OperationExecutionError.SyncFailedForUnidentifiableReason, item);
            return GenerateServiceResultError();
        }
    }

    private async Task<SyncOperationResult> L2RModifyAction(SyncPassWorkItem item, CancellationToken cancellationToken)
    {
        try
        {
            await _localToRemoteService.UpdateFileRemotely(item, cancellationToken);

            return new SyncOperationResult
            {
                OperationExecutionResult = OperationExecutionResult.Succeeded
            };
        }
        catch (InsufficientStorageException)
        {
            // Unlike R2LModifyAction, this handler records the error and then rethrows instead of
            // returning a failure.
            AddSyncError(OperationExecutionError.InsufficientStorage, item);
            throw;
        }
        catch (WebException e)
        {
            // The WebException is mapped through ToApiException, whereas the download path uses
            // the web exception analyzer.
            var operationExecutionError = e.ToApiException().ApiError.ToOperationExecutionError();
            AddSyncError(operationExecutionError, item);
            return GenerateServiceResultError();
        }
        catch (TimeoutException)
        {
            _logger.Error("Timeout Exception. Service is not available");
            throw new ApiException { ApiError = ApiErrorState.ServiceNotAvailable };
        }
        catch (OperationCanceledException)
        {
            throw;
        }
        catch (UploadFileFailedException ufExc)
        {
            AddSyncError(ufExc.Error, item);
            return GenerateServiceResultError();
        }
        catch (Exception e) when (e.IsSharingViolation())
        {
            _logger.Error("Update file remotely failed", e);
            AddSyncError(OperationExecutionError.Unwritable, item);

            return GenerateServiceResultError();
        }
        catch (Exception e)
        {
            _logger.Error("L2RModify failed", e);
            // Unmatched exceptions here are recorded as Unknown, whereas the download path records
            // SyncFailedForUnidentifiableReason.
            AddSyncError(OperationExecutionError.Unknown, item);
            return GenerateServiceResultError();
        }
    }

    private void AddSyncError(OperationExecutionError error, SyncPassWorkItem item)
    {
        _syncErrorController.AddError(error, item);
    }

    private static SyncOperationResult GenerateServiceResultError()
    {
        return new SyncOperationResult
        {
            OperationExecutionResult = OperationExecutionResult.Failed
        };
    }
}
