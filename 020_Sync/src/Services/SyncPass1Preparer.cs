/*
 * Prepares a first-pass work item and decides whether the pass should go on into its children.
 * PrepareDoSyncPass1 registers the API member with the collector, copies changed read/write flags
 * into the stored records, sets the syncable state and lets the pid rebuild service correct the
 * Pid. ShouldSyncMember then picks one of these paths: metadata-only sync, skip, remote-to-local
 * create, or the pre-children step. Only the pre-children step returns true. Finally the cloud and
 * local records are reloaded from the store, because the earlier steps may have changed or removed
 * them.
 */
using Common.DB.Models;
using Common.DB.Models.BaseModels;
using Common.Enumerations;
using Common.Logging;
using Core.Extensions;
using Core.Services;
using Sync.MultifolderInterfaces;
using Sync.Persistence;
using Sync.Services.SyncWorkerService;
using Sync.Synchronization;
using Sync.Synchronization.SyncEngine;
using Sync.SyncEngine;

namespace Sync.Services;

internal class SyncPass1Preparer
{
    private readonly IApiMemberCollector _apiMemberCollector;
    private readonly ILogger _logger;
    private readonly IMemberStatusService _memberStatusService;
    private readonly IMetadataHandler _metadataHandler;
    private readonly IMultifolderFeatureSyncContext _multifolderFeatureSyncContext;
    private readonly IPidRebuildService _pidRebuildService;
    private readonly ISyncableStateChangeService _syncableStateChangeService;
    private readonly ISyncDataStore _syncDataStore;
    private readonly ISyncStep1Service _syncStep1Service;
    private readonly ISyncWorkerService _syncWorkerService;

    public SyncPass1Preparer(
        ISyncDataStore syncDataStore,
        ILogger logger,
        IMemberStatusService memberStatusService,
        IMetadataHandler metadataHandler,
        IPidRebuildService pidRebuildService,
        ISyncableStateChangeService syncableStateChangeService,
        ISyncStep1Service syncStep1Service,
        ISyncWorkerService syncWorkerService,
        IApiMemberCollector apiMemberCollector,
        IMultifolderFeatureSyncContext multifolderFeatureSyncContext)
    {
        _syncDataStore = syncDataStore;
        _logger = logger;
        _memberStatusService = memberStatusService;
        _metadataHandler = metadataHandler;
        _pidRebuildService = pidRebuildService;
        _syncableStateChangeService = syncableStateChangeService;
        _syncStep1Service = syncStep1Service;
        _syncWorkerService = syncWorkerService;
        _apiMemberCollector = apiMemberCollector;
        _multifolderFeatureSyncContext = multifolderFeatureSyncContext;
    }

    /// <summary>
    /// The order matters. SyncableState must be set before ShouldSyncMember, because CannotSync
    /// reads it, and the reload must come last so the item holds the records as they stand after
    /// every step.
    /// </summary>
    public async Task<bool> PrepareDoSyncPass1(SyncPassWorkItem item, ISyncSession syncSession,
        CancellationToken cancellationToken)
    {
        _apiMemberCollector.AddOrReplace(item.ApiMember);

        HandleReadableWritableChanged(item);

        SetSyncPassWorkItemSyncableState(item);

        await _pidRebuildService.CorrectPidIfNeeded(item);

        var result = await ShouldSyncMember(item, syncSession, cancellationToken);

        ReloadSyncPassWorkItemMembers(item);

        return result;
    }

    private static bool ReadableOrWritableDiffers(SyncPassWorkItem item)
    {
        return item.ApiMember.Readable != item.CloudMember.Readable ||
               item.ApiMember.Writable != item.CloudMember.Writable;
    }

    /// <summary>
    /// Nothing changes when there is no API or cloud record, or when both flags already match. The
    /// cloud record is updated first, and the local record only if it exists.
    /// </summary>
    private void HandleReadableWritableChanged(SyncPassWorkItem item)
    {
        if (item?.ApiMember is null || item.CloudMember is null)
        {
            return;
        }

        if (!ReadableOrWritableDiffers(item))
        {
            return;
        }

        item.CloudMember.Writable = item.ApiMember.Writable;
        item.CloudMember.Readable = item.ApiMember.Readable;
        _syncDataStore.Update(item.CloudMember);
        if (item.LocalMember is null)
        {
            return;
        }

        item.LocalMember.Writable = item.ApiMember.Writable;
        item.LocalMember.Readable = item.ApiMember.Readable;
        _syncDataStore.Update(item.LocalMember);
    }

    /// <summary>
    /// SetToSyncable writes into the item's existing SyncableState object, while the other branch
    /// replaces the object with the one from the state change service.
    /// </summary>
    private void SetSyncPassWorkItemSyncableState(SyncPassWorkItem item)
    {
        if (ShouldSetToSyncable(item))
        {
            SetToSyncable(item);
            return;
        }

        item.SyncableState = _syncableStateChangeService.GetState(item.ApiMember);
    }

    /// <summary>
    /// Replaces ApiResult with a fresh ValidationMemberResult, so no earlier validation outcome
    /// carries over.
    /// </summary>
    public void SetToSyncable(SyncPassWorkItem item)
    {
        item.SyncableState.Result = SyncableStateChange.ToSyncable;
        item.SyncableState.ApiResult = new ValidationMemberResult();
    }

    /// <summary>
    /// Roots, members pending deletion and members with a pending local-to-remote rename or move
    /// all skip validation. The checks are tried in that order and stop at the first true one.
    /// </summary>
    private bool ShouldSetToSyncable(SyncPassWorkItem item)
    {
        return ShouldSkipValidationForRoot(item.CloudMember) ||
               IsDeletionPending(item) ||
               HasPendingL2RRenameMove(item.CloudMember);
    }

    private bool IsDeletionPending(SyncPassWorkItem item)
    {
        return _memberStatusService.IsDeletionPending(item.CloudMember);
    }

    private static bool HasPendingL2RRenameMove(CloudMember? cloudMember)
    {
        return cloudMember?.L2RRenameMovePending == true;
    }

    /// <summary>
    /// A root is a cloud record without a parent. A null record counts as not a root.
    /// </summary>
    private static bool ShouldSkipValidationForRoot(IReadonlyBaseMember? cloudMember)
    {
        return cloudMember is not null && !cloudMember.HasParent;
    }

    private void ReloadSyncPassWorkItemMembers(SyncPassWorkItem item)
    {
        // Both records are looked up again by the API member's Pid. The logged warnings do not
        // stop the null values from being assigned.
        var cloudMember = _syncDataStore.FindCloudByPid(item.ApiMember.Pid);
        var localMember = _syncDataStore.FindLocalByPid(item.ApiMember.Pid);

        if (ChangedToNull(item, localMember))
        {
            _logger.Warn("Setting LocalMember to null for ApiMember " + item.ApiMember.Name + ", " +
                         item.ApiMember.Pid);
        }

        if (ChangedToNull(item, cloudMember))
        {
            _logger.Warn("Setting CloudMember to null for ApiMember " + item.ApiMember.Name + ", " +
                         item.ApiMember.Pid);
        }

        item.LocalMember = localMember;
        item.CloudMember = cloudMember;
    }

    private static bool ChangedToNull(SyncPassWorkItem item, BaseMember member)
    {
        // Returns true when the item currently holds a LocalMember and the reloaded record is
        // null.
        return item.LocalMember is not null && member is null;
    }

    /// <summary>
    /// Each branch that handles the member itself returns false, so the caller does not process its
    /// children. A multifolder rename found during the metadata check is logged and skipped without
    /// a metadata sync.
    /// </summary>
    private async Task<bool> ShouldSyncMember(SyncPassWorkItem item, ISyncSession syncSession,
        CancellationToken cancellationToken)
    {
        var isUncheckedMember = IsUncheckedMember(item);
        if (ShouldSyncOnlyMetadata(item, isUncheckedMember))
        {
            if (_multifolderFeatureSyncContext.IsMultifolderRename(item.ApiMember.Pid))
            {
                _logger.Info($"IsMultifolderRename ApiMember: '{item.ApiMember.Name}', CloudMember: '{item.CloudMember.Name}', Pid: '{item.ApiMember.Pid}'");
                return false;
            }
            
            _logger.Info($"ShouldSyncOnlyMetadata ApiMember: '{item.ApiMember.Name}', Pid: '{item.ApiMember.Pid}'");
            await _metadataHandler.SyncOnlyMetadata(item, isUncheckedMember);
            return false;
        }

        // A non-syncable state is checked only after the metadata path, so a member can still get
        // a metadata-only sync when its state would block a full sync.
        if (CannotSync(item))
        {
            _logger.Info($"CannotSync ApiMember: '{item.ApiMember.Name}', Pid: '{item.ApiMember.Pid}'");
            return false;
        }

        // When the member should be downloaded but has no parent local id, this branch is skipped
        // and the member falls through to the pre-children step.
        if (IsR2LCreateCase(item))
        {
            if (_multifolderFeatureSyncContext.IsR2LMoveAgainstSyncOrder(item.ApiMember.Pid))
            {
                _logger.Warn(
                    $"Skip R2LCreate because of move against sync order: {item.ApiMember.Name} {item.ApiMember.Pid}. Create next run");
                // Marked Cancelled rather than Failed; the log says creation happens on a later run.
                item.SyncOperationResult.OperationExecutionResult = OperationExecutionResult.Cancelled;
                return false;
            }

            // Leftover metadata is cleaned up before the download, so the create starts without
            // stale entries for this member.
            _metadataHandler.CleanupMetadataIfExist(item);
            await R2LCreateOperation(item, syncSession, cancellationToken);
            return false;
        }

        // This is the only path that returns true. A DeleteMemberLocallyAfterRecursion result sets
        // the item's flag, which the item initializer reads to drop children that have no stored
        // records.
        await ExecutePreChildrenSyncStep(item, cancellationToken);

        return true;
    }

    private bool IsR2LCreateCase(SyncPassWorkItem item)
    {
        if (_memberStatusService.MemberShouldBeDownloaded(item.LocalMember, item.CloudMember))
        {
            return item.ParentLocalMemberId.HasValue;
        }

        return false;
    }

    private static bool CannotSync(SyncPassWorkItem item)
    {
        // Any Result whose underlying value is not zero blocks the sync.
        return item.SyncableState.Result != 0;
    }

    private bool ShouldSyncOnlyMetadata(SyncPassWorkItem item, bool isUncheckedMember)
    {
        return _metadataHandler.ShouldSyncOnlyMetadata(item, isUncheckedMember, IsDeletionPending(item));
    }

    private bool IsUncheckedMember(SyncPassWorkItem item)
    {
        return _memberStatusService.IsUncheckedMember(
            item.LocalMember, item.ParentLocalMemberId, item.ApiMember.IsFolder, item.ApiMember.LocalName);
    }

    /// <summary>
    /// Calls DownloadMember, which in turn calls the two-argument overload of this name that goes
    /// to the worker service.
    /// </summary>
    private async Task R2LCreateOperation(SyncPassWorkItem item,
        ISyncSession syncSession,
        CancellationToken cancellationToken)
    {
        await DownloadMember(item, syncSession, cancellationToken);
    }

    private async Task ExecutePreChildrenSyncStep(SyncPassWorkItem item, CancellationToken cancellationToken)
    {
        var syncStep1Result = await _syncStep1Service.PreChildrenSyncStep(cancellationToken, item);

        if (ShouldDeleteLocalMemberAfterRecursion(syncStep1Result))
        {
            item.DeleteMemberLocallyAfterRecursion = true;
        }
    }

    private static bool ShouldDeleteLocalMemberAfterRecursion(SyncStep1Result syncStep1Result)
    {
        return syncStep1Result == SyncStep1Result.DeleteMemberLocallyAfterRecursion;
    }

    /// <summary>
    /// DownloadedBytes is read before and after the create, and the modification flag is ORed with
    /// the item's existing one. On failure the item is marked Failed and no bytes are added. If the
    /// member was not modified and the counter did not move, ApiMember.Size is added. For example,
    /// before and after 1000, Size 400 and not modified gives 1400. If the create moved the counter
    /// to 1400 itself, nothing more is added.
    /// </summary>
    private async Task DownloadMember(SyncPassWorkItem item,
        ISyncSession syncSession,
        CancellationToken cancellationToken)
    {
        var transmittedBytesBefore = syncSession.SyncTransferInfo.DownloadedBytes;
        var handleCreatedRemotelyResult = await R2LCreateOperation(item, cancellationToken);
        var transmittedBytesAfter = syncSession.SyncTransferInfo.DownloadedBytes;

        item.SyncOperationResult.IsMemberModified = IsMemberModified(item, handleCreatedRemotelyResult);
        if (IsOperationExecutionFailed(handleCreatedRemotelyResult))
        {
            _logger.Info($"r2LCreateOperation failed for ApiMember: '{item.ApiMember.Name}', Pid: '{item.ApiMember.Pid}'");
            item.SyncOperationResult.OperationExecutionResult = OperationExecutionResult.Failed;
            return;
        }

        if (IsNotModifiedNorBytesDownloaded(item, transmittedBytesBefore, transmittedBytesAfter))
        {
            syncSession.SyncTransferInfo.DownloadedBytes += item.ApiMember.Size;
        }
    }

    private static bool IsNotModifiedNorBytesDownloaded(SyncPassWorkItem item, long transmittedBytesBefore,
        long transmittedBytesAfter)
    {
        // True only when the member was not modified and the counter after is not greater than
        // before.
        return !item.SyncOperationResult.IsMemberModified && !(transmittedBytesBefore < transmittedBytesAfter);
    }

    private static bool IsMemberModified(SyncPassWorkItem item, SyncOperationResult handleCreatedRemotelyResult)
    {
        // Combines both flags with OR, so a modification already recorded on the item is not
        // cleared by the create result.
        return handleCreatedRemotelyResult.IsMemberModified || item.SyncOperationResult.IsMemberModified;
    }

    private async Task<SyncOperationResult> R2LCreateOperation(SyncPassWorkItem item,
        CancellationToken cancellationToken)
    {
        // Passes ParentLocalMember, which the caller has already required to have an id through
        // ParentLocalMemberId.
        return await _syncWorkerService.R2LCreateOperation(item.ApiMember, item.ParentLocalMember, cancellationToken);
    }

    private static bool IsOperationExecutionFailed(SyncOperationResult result)
    {
        return result.OperationExecutionResult == OperationExecutionResult.Failed;
    }
}
