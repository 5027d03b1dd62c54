/*
 * Finishes each sync pass item. It takes the item out of the members-to-sync set when it succeeded
 * and refreshes Explorer windows when something changed. The pass 2 and remote-to-local delete
 * paths also skip removal when the error controller holds a fatal error for the member's path;
 * pass 1 checks only the operation result. Pass 2 also invalidates hashes and stores modified
 * members, and both pass finalizers take a memory snapshot.
 */
using Common.DB.Models;
using Common.Enumerations;
using Common.Logging;
using Core.Logging;
using Core.Services;
using Sync.Persistence;
using Sync.SyncEngine;
using Sync.Synchronization;

namespace Sync.Services
{
    public class SyncMemberFinalizationService : ISyncMemberFinalizationService
    {
        private readonly ILogger _logger;
        private readonly IMemberHashesInvalidator _memberHashesInvalidator;
        private readonly IMembersToSyncHandler _membersToSyncHandler;
        private readonly IShellItemService _shellItemsService;
        private readonly ISyncDataStore _syncDataStore;
        private readonly ISyncErrorController _syncErrorController;
        private readonly IMemoryLogger _memoryLogger;

        public SyncMemberFinalizationService(ISyncDataStore syncDataStore, ILogger logger,
            IShellItemService shellItemsService, IMembersToSyncHandler membersToSyncHandler,
            IMemberHashesInvalidator memberHashesInvalidator, ISyncErrorController syncErrorController,
            IMemoryLogger memoryLogger)
        {
            _syncDataStore = syncDataStore;
            _logger = logger;
            _shellItemsService = shellItemsService;
            _membersToSyncHandler = membersToSyncHandler;
            _memberHashesInvalidator = memberHashesInvalidator;
            _syncErrorController = syncErrorController;
            _memoryLogger = memoryLogger;
        }

        public void FinalizeSyncPass2(LocalMember localMember, SyncOperationResult syncOperationResult,
            string localMemberPath)
        {
            RemoveFromMembersToSyncAndRefreshShellItemsIfMemberSucceeded(localMember, syncOperationResult,
                localMemberPath);

            // Runs even when the removal above was skipped, so a failed but modified member is
            // still stored and its hashes invalidated.
            if (syncOperationResult.IsMemberModified)
            {
                _memberHashesInvalidator.Modified(localMember);

                _syncDataStore.Update(localMember);

                _shellItemsService.RefreshExplorers();
            }

            // The snapshot is taken on every call, whatever the result.
            _memoryLogger.TakeSnapshot(MemoryMeasurePoint.SyncPass2Finalize);
        }

        public void FinalizeR2LDelete(LocalMember localMember, SyncOperationResult result, string localMemberPath)
        {
            // Applies only the removal rule, with no hash invalidation or memory snapshot.
            RemoveFromMembersToSyncAndRefreshShellItemsIfMemberSucceeded(localMember, result, localMemberPath);
        }

        public void FinalizeSyncPass1(SyncPassWorkItem syncPassWorkItem)
        {
            var localMember = syncPassWorkItem.LocalMember;

            // Unlike pass 2, a fatal error recorded for the path does not block removal here.
            if (localMember != null && !IsOperationExecutionFailed(syncPassWorkItem.SyncOperationResult))
            {
                if (RemovedLocalMemberFromMembersToSync(localMember))
                    _shellItemsService.RefreshExplorers();
            }
            else if (localMember != null && IsOperationExecutionFailed(syncPassWorkItem.SyncOperationResult))
            {
                // Failed items are only logged; a null local member skips both branches and only
                // the snapshot runs.
                _logger.Info(
                    $"FinalizeSyncPass1 for LocalMember failed > {localMember.Name}, Id: {localMember.Id}, LUID: {localMember.Luid}");
            }

            _memoryLogger.TakeSnapshot(MemoryMeasurePoint.SyncPass1Finalize);
        }

        private static bool IsOperationExecutionFailed(SyncOperationResult result)
        {
            return result.OperationExecutionResult == OperationExecutionResult.Failed;
        }

        private void RemoveFromMembersToSyncAndRefreshShellItemsIfMemberSucceeded(LocalMember localMember,
            SyncOperationResult syncOperationResult, string localMemberPath)
        {
            // A Failed result or a fatal error for the path keeps the member in the set.
            if (IsOperationExecutionFailed(syncOperationResult) || HasFatalErrorForMember(localMemberPath)) return;

            // Explorers refresh only when RemoveByLuid reports that a member was removed.
            if (RemovedLocalMemberFromMembersToSync(localMember)) _shellItemsService.RefreshExplorers();
        }

        private bool HasFatalErrorForMember(string path)
        {
            return _syncErrorController.HasFatalErrorForMemberByFullLocalPath(path);
        }

        private bool RemovedLocalMemberFromMembersToSync(LocalMember localMember)
        {
            return _membersToSyncHandler.RemoveByLuid(localMember.Luid);
        }
    }
}
