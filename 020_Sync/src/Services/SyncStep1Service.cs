/*
 * Provides one step run before an item's children and one run after, each returning a
 * SyncStep1Result and writing flags and results onto the item's SyncOperationResult. Before the
 * children, an item with both local and cloud records has its parent Pid and Nhash compared. An
 * item with only a cloud record is a deletion: a conflicting one drops the cloud records, and a
 * plain one is reported for local deletion after recursion. After the children, an item with both
 * records has its size and Chash compared.
 */
using System.Threading;
using System.Threading.Tasks;
using Common.DB.Models;
using Common.Enumerations;
using Common.Logging;
using Sync.MultifolderInterfaces;
using Sync.Persistence;
using Sync.Services.SyncWorkerService;
using Sync.Synchronization;
using Sync.Synchronization.SyncEngine;
using Sync.SyncEngine;

namespace Sync.Services
{
    public class SyncStep1Service : ISyncStep1Service
    {
        private readonly ILogger _logger;
        private readonly INhashPidService _nhashPidService;
        private readonly ISizeChashService _sizeChashService;
        private readonly ISyncDataStore _syncDataStore;
        private readonly ISyncEventManager _syncEventManager;
        private readonly ISyncWorkerService _syncWorkerService;

        public SyncStep1Service(
            ILogger logger,
            ISyncWorkerService syncWorkerService,
            ISyncDataStore syncDataStore,
            INhashPidService nhashPidService,
            ISizeChashService sizeChashService,
            ISyncEventManager syncEventManager)
        {
            _logger = logger;
            _syncWorkerService = syncWorkerService;
            _syncDataStore = syncDataStore;
            _nhashPidService = nhashPidService;
            _sizeChashService = sizeChashService;
            _syncEventManager = syncEventManager;
        }

        public async Task<SyncStep1Result> PreChildrenSyncStep(CancellationToken ct, SyncPassWorkItem item)
        {
            // Cases by which records exist: local and cloud leads to a comparison; cloud only
            // leads to the deletion handling; local only or neither returns Continue and changes
            // nothing.
            if (ShouldCheckForModification(item))
            {
                var parentMemberCloudNhashResult = await CompareParentPidAndNhash(item);
                // The modified flag is sticky: the compare result is ORed with the item's existing
                // flag, so an earlier true is never cleared.
                item.SyncOperationResult.IsMemberModified = IsMemberModified(item, parentMemberCloudNhashResult);
                // Unlike UpdateItem, this overwrites the item's OperationExecutionResult with
                // whatever the comparison returned, even Succeeded.
                item.SyncOperationResult.OperationExecutionResult = parentMemberCloudNhashResult.OperationExecutionResult;

                // A failed comparison still returns Continue, but the Failed result has already been
                // stored on the item for later steps.
                if (ComparisonFailed(parentMemberCloudNhashResult))
                {
                    _logger.Info(
                        $"Compare in {nameof(ShouldCheckForModification)} for '{item.ApiMember.Name}', Pid '{item.ApiMember.Pid}' failed.");

                    return SyncStep1Result.Continue;
                }
            }
            else if (IsL2RDeletionCase(item))
            {
                if (IsDeletionWithConflictCase(item))
                {
                    _logger.Info(
                        $"L2RDelete with conflict for '{item.ApiMember.Name}', Pid: '{item.ApiMember.Pid}'");


                    if (item.ApiMember.IsFolder)
                    {
                        // On a conflict, a folder has its cloud records with the deletion-pending
                        // flag removed recursively and its children skipped, while a file has only
                        // its own cloud record deleted; either way the item is marked modified.
                        _syncWorkerService.DeleteAllCloudMembersWithDeletionPendingFlagRecursively(item.CloudMember);
                        item.SyncOperationResult.SkipRecursiveCallForChildren = true;
                    }
                    else
                    {
                        _syncDataStore.DeleteCloudById(item.CloudMember.Id);
                    }

                    item.SyncOperationResult.IsMemberModified = true;
                    
                }
                else
                {
                    // A plain local deletion with no remote change is reported as DeleteMemberLocallyAfterRecursion.
                    return SyncStep1Result.DeleteMemberLocallyAfterRecursion;
                }
            }

            return SyncStep1Result.Continue;
        }

        public async Task<SyncStep1Result> PostChildrenSyncSteps(CancellationToken ct, SyncPassWorkItem item)
        {
            // Items missing either record skip the size and Chash comparison, matching the
            // condition of the pre-children step.
            if (item.LocalMember == null || item.CloudMember == null)
            {
                return SyncStep1Result.Continue;
            }

            var compareResult = await CompareSizeAndChash(item, ct);
            UpdateItem(item, compareResult);

            // SkipStep is returned only when the comparison asks to skip sync pass 1; a failed
            // comparison still returns Continue, with Failed stored by UpdateItem.
            return compareResult.SkipSyncPass1 ? SyncStep1Result.SkipStep : SyncStep1Result.Continue;
        }

        private static bool IsDeletionWithConflictCase(SyncPassWorkItem item)
        {
            // A cloud record with a pending transfer never counts as a conflict, so the caller
            // returns DeleteMemberLocallyAfterRecursion for it.
            if (item.CloudMember.PendingTransferState == PendingTransferState.None)
            {
                // Compares the stored cloud record with the fetched API member. Because && binds
                // tighter than ||, size counts only for files. For example, equal Chash, Nhash and
                // size but a different ParentPid still counts as a conflict through parentChanged.
                bool memberChanged =
                    item.CloudMember.Chash != item.ApiMember.Chash ||
                    item.CloudMember.IsFile && item.CloudMember.Size != item.ApiMember.Size ||
                    item.CloudMember.Nhash != item.ApiMember.Nhash;

                bool parentChanged = item.CloudMember.ParentPid != item.ApiMember.ParentPid;

                return memberChanged || parentChanged;
            }

            return false;
        }

        private static bool IsL2RDeletionCase(SyncPassWorkItem item)
        {
            return item.LocalMember == null && item.CloudMember != null;
        }

        private static bool ComparisonFailed(SyncOperationResult compare2Result)
        {
            return compare2Result.OperationExecutionResult == OperationExecutionResult.Failed;
        }

        private static bool IsMemberModified(SyncPassWorkItem item, SyncOperationResult compare2Result)
        {
            return compare2Result.IsMemberModified || item.SyncOperationResult.IsMemberModified;
        }

        private static bool ShouldCheckForModification(SyncPassWorkItem item)
        {
            return item.LocalMember != null && item.CloudMember != null;
        }

        private static void UpdateItem(SyncPassWorkItem item, SyncOperationResult compareResult)
        {
            // Only a Failed comparison overwrites the item's result below, so a success never
            // hides an earlier failure.
            item.SyncOperationResult.IsMemberModified = compareResult.IsMemberModified ||
                                                        item.SyncOperationResult.IsMemberModified;

            if (compareResult.OperationExecutionResult == OperationExecutionResult.Failed)
            {
                item.SyncOperationResult.OperationExecutionResult =
                    compareResult.OperationExecutionResult;
            }
        }

        private async Task<SyncOperationResult> CompareSizeAndChash(SyncPassWorkItem item, CancellationToken ct)
        {
            var syncOperationResult = await _sizeChashService.HandleChangedSizeChash(
                item, ct);

            // The downloading event is raised after every size and Chash comparison, whatever the
            // outcome.
            _syncEventManager.RaiseSyncDownloading();

            return syncOperationResult;
        }

        private async Task<SyncOperationResult> CompareParentPidAndNhash(SyncPassWorkItem item)
        {
            // A parent that is not found gives null, and the ?. below sends it into the no-Pid
            // branch.
            var parentCloudLocalMember = _syncWorkerService.GetLocalMemberParent(item.LocalMember.ParentId);

            // When the parent has no Pid yet, no remote comparison is possible: a member with a
            // parent reports SkipDeleteMemberLocally and a top-level one reports Succeeded.
            return string.IsNullOrWhiteSpace(parentCloudLocalMember?.Pid)
                ? new SyncOperationResult { OperationExecutionResult = item.LocalMember.HasParent
                    ? OperationExecutionResult.SkipDeleteMemberLocally
                    : OperationExecutionResult.Succeeded }
                : await _nhashPidService.HandleChangedParentPidAndNhash(item, parentCloudLocalMember);
        }
    }
}
