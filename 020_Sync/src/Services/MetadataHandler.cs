/*
 * Decides when a sync pass item gets only its metadata synced instead of its content, and performs
 * that metadata-only sync. ShouldSyncOnlyMetadata is the gate. SyncOnlyMetadata first settles a
 * name clash for items with no local or cloud record. It then runs the metadata strategy from the
 * factory for members not downloaded, writes the outcome into the item's SyncOperationResult and
 * reports API validation errors.
 */
using AutoMapper;
using Common.DB.Models;
using Common.Enumerations;
using Common.Logging;
using Sync.Persistence;
using Sync.SyncEngine;
using Sync.Synchronization;
using Sync.SyncTemplates;
using System.Threading.Tasks;

namespace Sync.Services
{
    public class MetadataHandler : IMetadataHandler
    {
        private const string WebUploadFileExtension = ".webupload";
        private readonly IConflictSolver _conflictSolver;
        private readonly ILogger _logger;
        private readonly IMapper _mapper;
        private readonly IMemberStatusService _memberStatusService;
        private readonly ISyncDataStore _syncDataStore;
        private readonly ISyncErrorController _syncErrorController;
        private readonly ISyncStrategyFactory _syncStrategyFactory;

        public MetadataHandler(ISyncStrategyFactory syncStrategyFactory, ISyncErrorController syncErrorController,
            IMemberStatusService memberStatusService, IConflictSolver conflictSolver,
            ILogger logger, ISyncDataStore syncDataStore, IMapper mapper)
        {
            _syncStrategyFactory = syncStrategyFactory;
            _syncErrorController = syncErrorController;
            _memberStatusService = memberStatusService;
            _conflictSolver = conflictSolver;
            _logger = logger;
            _syncDataStore = syncDataStore;
            _mapper = mapper;
        }

        public bool ShouldSyncOnlyMetadata(SyncPassWorkItem item, bool isUncheckedMember, bool isDeletionPending)
        {
            // && binds tighter than ||, so a remote-only web upload returns true even when
            // deletion is pending; e.g. isDeletionPending true, no Luid and name "a.webupload"
            // gives true.
            return !isDeletionPending && (CannotSync(item) || isUncheckedMember) || IsRemoteOnlyWebUpload(item);
        }

        public async Task SyncOnlyMetadata(SyncPassWorkItem item, bool isUncheckedMember)
        {
            // TryConflictHandling runs only when neither a local nor a cloud record exists, and a
            // false result ends the item here.
            if (item.LocalMember == null && item.CloudMember == null
                                         && !TryConflictHandling(item))
                return;
            // Only members not downloaded whose cloud record has no pending deletion get their
            // metadata synced.
            if (_memberStatusService.MemberIsNotDownloaded(item.LocalMember) &&
                !_memberStatusService.IsDeletionPending(item.CloudMember))
            {
                await _syncStrategyFactory.GetSyncMetadataStrategy(item.ApiMember).SyncMetadata(item);

                item.SyncOperationResult.OperationExecutionResult = OperationExecutionResult.SyncedMetadata;
            }

            // Unchecked members leave here, so they are never marked Failed and their errors go
            // unreported.
            if (isUncheckedMember) return;

            if (item.SyncOperationResult.OperationExecutionResult != OperationExecutionResult.SyncedMetadata)
                item.SyncOperationResult.OperationExecutionResult = OperationExecutionResult.Failed;

            if (!item.SyncableState.ApiResult.ShouldShowInErrorList) return;
            foreach (var error in item.SyncableState.ApiResult.ValidationErrors)
                _syncErrorController.AddError(error, item);
        }

        public void CleanupMetadataIfExist(SyncPassWorkItem item)
        {
            _syncStrategyFactory.GetSyncMetadataStrategy(item.ApiMember).CleanupMetadataIfExists(item.LocalMember);
        }

        private static bool CannotSync(SyncPassWorkItem item)
        {
            return item.SyncableState.Result == SyncableStateChange.ToUnsyncable;
        }

        private static bool IsRemoteOnlyWebUpload(SyncPassWorkItem item)
        {
            // True when there is no local member or it has no Luid, and the remote name ends with
            // .webupload (case-sensitive).
            return item.LocalMember?.Luid == null && item.ApiMember.Name.EndsWith(WebUploadFileExtension);
        }

        private bool TryConflictHandling(SyncPassWorkItem item)
        {
            // Looks for a stored entry with the same local name under the same parent; without one
            // nothing blocks the item.
            var member = _syncDataStore.GetByParentIdAndName((long)item.ParentLocalMemberId, item.ApiMember.LocalName);
            if (member == null) return true;

            try
            {
                // The clashing entry is renamed to a conflict name; a ConflictSolvingException
                // records MemberExistNetworkPath for it and returns false.
                _conflictSolver.RenameToConflict(_mapper.Map<LocalMember>(member));
            }
            catch (Synchronization.SyncEngine.ConflictSolvingException ex)
            {
                _logger.Info("Cannot proceed syncing metadata: " + ex.Message);
                _syncErrorController.AddByLocalMember(OperationExecutionError.MemberExistNetworkPath, member);
                return false;
            }

            return true;
        }
    }
}
