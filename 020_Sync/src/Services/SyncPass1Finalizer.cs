/*
 * Completes a sync pass 1 work item after its children have been handled. FinalizeSyncPass first
 * reloads the local record. If no child result failed and the caller asks to sync the member, it
 * runs the post-children step 1 and, unless that step says to skip, handles the mtime. It then
 * runs a local-to-remote delete when the item is flagged, and hands the item to the member
 * finalization service. The returned value comes from item.SyncOperationResult, which the mtime
 * and delete steps may set to Failed.
 */
using Common.Enumerations;
using Core.API;
using Core.Extensions;
using Sync.Persistence;
using Sync.Services.SyncWorkerService;
using Sync.Synchronization;
using Sync.SyncEngine;
using System.Linq;
using InsufficientStorageException = Core.API.InsufficientStorageException;
using WebException = System.Net.WebException;

// ReSharper disable ArrangeMethodOrOperatorBody

namespace Sync.Services;

/// <summary>
/// Used to finalize sync pass1 operations, including mtime handling and server recursions.
/// </summary>
class SyncPass1Finalizer
{
    private readonly IMtimeService _mtimeService;
    private readonly ISyncDataStore _syncDataStore;
    private readonly ISyncErrorController _syncErrorController;
    private readonly ISyncMemberFinalizationService _syncMemberFinalizationService;
    private readonly ISyncStep1Service _syncStep1Service;
    private readonly ISyncWorkerService _syncWorkerService;

    public SyncPass1Finalizer(
        IMtimeService mtimeService,
        ISyncErrorController syncErrorController,
        ISyncMemberFinalizationService syncMemberFinalizationService,
        ISyncStep1Service syncStep1Service,
        ISyncWorkerService syncWorkerService,
        ISyncDataStore syncDataStore)
    {
        _mtimeService = mtimeService;
        _syncErrorController = syncErrorController;
        _syncMemberFinalizationService = syncMemberFinalizationService;
        _syncStep1Service = syncStep1Service;
        _syncWorkerService = syncWorkerService;
        _syncDataStore = syncDataStore;
    }

    public async Task<OperationExecutionResult> FinalizeSyncPass(
        SyncPassWorkItem item,
        bool shouldSyncMember,
        CancellationToken cancellationToken)
    {
        // An empty list makes the All check true, so only shouldSyncMember decides whether step 1
        // and the mtime run.
        return await FinalizeSyncPass(item, Enumerable.Empty<OperationExecutionResult>().ToList(), shouldSyncMember, cancellationToken);
    }

    public async Task<OperationExecutionResult> FinalizeSyncPass(
        SyncPassWorkItem item,
        List<OperationExecutionResult> operationExecutionResults,
        bool shouldSyncMember, CancellationToken cancellationToken)
    {
        ReloadLocalMember(item);
        // With child results of Succeeded and Failed, All is false, so step 1 and the mtime are
        // skipped, but the delete and the finalization still run.
        if (operationExecutionResults.All(childResult => childResult != OperationExecutionResult.Failed) && shouldSyncMember)
        {
            if (await SkipStep(item, cancellationToken))
            {
                // This early return also skips the flagged delete and FinalizeSyncPass1.
                return OperationExecutionResult.Succeeded;
            }

            await HandleMTime(item);
        }

        if (item.DeleteMemberLocallyAfterRecursion)
        {
            await L2RDeleteAction(item);
        }

        _syncMemberFinalizationService.FinalizeSyncPass1(item);

        // A result left unset by every step is reported as Undefined.
        return item.SyncOperationResult.OperationExecutionResult ?? OperationExecutionResult.Undefined;
    }

    private void ReloadLocalMember(SyncPassWorkItem item)
    {
        if (item.LocalMember != null)
        {
            // The localMember is set at the beginning of SP1 and is stale.
            // If the recursion of SP2 completed successfully, the localMember will be set.
            item.LocalMember = _syncDataStore.FindLocalByPid(item.LocalMember.Pid);
        }
    }

    private async Task<bool> SkipStep(SyncPassWorkItem item, CancellationToken cancellationToken)
    {
        var step1Result = await _syncStep1Service.PostChildrenSyncSteps(cancellationToken, item);
        return step1Result == SyncStep1Result.SkipStep;
    }

    private async Task L2RDeleteAction(SyncPassWorkItem item)
    {
        // Only a Failed delete result is copied onto the item; a successful delete keeps whatever
        // result the item already had.
        var l2RDeleteActionResult = await _syncWorkerService.L2RDeleteAction(item.ApiMember, item.CloudMember);

        if (IsOperationExecutionFailed(l2RDeleteActionResult))
        {
            item.SyncOperationResult.OperationExecutionResult = l2RDeleteActionResult.OperationExecutionResult;
        }
    }

    private static bool IsOperationExecutionFailed(SyncOperationResult result)
    {
        return result.OperationExecutionResult == OperationExecutionResult.Failed;
    }

    /// <summary>
    /// Only storage and web failures are caught here and mark the item Failed; any other exception
    /// from the mtime service leaves FinalizeSyncPass without running the delete or the
    /// finalization.
    /// </summary>
    private async Task HandleMTime(SyncPassWorkItem item)
    {
        try
        {
            await _mtimeService.HandleMtime(
                item.ApiMember,
                item.LocalMember,
                item.CloudMember,
                item.SyncOperationResult);
        }
        catch (InsufficientStorageException)
        {
            _syncErrorController.AddError(OperationExecutionError.InsufficientStorage, item);
            item.SyncOperationResult.OperationExecutionResult = OperationExecutionResult.Failed;
        }
        catch (WebException webException)
        {
            // The web failure is mapped to an operation error through its ApiException form before
            // it is recorded.
            var operationExecutionError = webException
                .ToApiException()
                .ApiError
                .ToOperationExecutionError();

            _syncErrorController.AddError(operationExecutionError, item);
            item.SyncOperationResult.OperationExecutionResult = OperationExecutionResult.Failed;
        }
    }
}
