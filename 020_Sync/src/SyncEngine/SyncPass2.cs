/*
 * Walks the local member tree depth-first and settles each member against its remote counterpart.
 * A member with no Pid, or an incomplete crypt upload, is first created remotely. Otherwise its
 * remote member is taken from the API member collector. A readable folder whose Chash differs from
 * the remote one has its cached cloud Chash cleared and its children handled by the same method. A
 * member with no remote counterpart goes to missed-move handling or is deleted locally. Every
 * other path ends in a finalization call that receives the collected result.
 */
using System.Threading;
using AutoMapper;
using Common;
using Common.DB.Models;
using Common.Enumerations;
using Common.Logging;
using Core;
using Core.Logging;
using Core.Utils;
using Sync.Persistence;
using Sync.Services;
using Sync.Services.SyncWorkerService;
using Sync.Synchronization;
using Sync.Synchronization.SyncEngine;

namespace Sync.SyncEngine;

public partial class SyncPass2 : ISyncPass2
{
    private readonly IApiMemberCollector _apiMemberCollector;
    private readonly IL2RMissedElementMover _l2RMissedElementMover;
    private readonly ILocalPathService _localPathService;
    private readonly ILogger _logger;
    private readonly IMapper _mapper;
    private readonly ISyncDataStore _syncDataStore;
    private readonly ISyncErrorController _syncErrorController;
    private readonly IMemoryLogger _memoryLogger;
    private readonly ISyncMemberFinalizationService _syncMemberFinalizationService;
    private readonly ISyncWorkerService _syncWorkerService;

    public SyncPass2(ILogger logger, ISyncWorkerService syncWorkerService, ISyncErrorController syncErrorController,
        ISyncMemberFinalizationService syncMemberFinalizationService, ILocalPathService localPathService,
        IL2RMissedElementMover l2RMissedElementMover,
        ISyncDataStore syncDataStore, IMapper mapper, IApiMemberCollector apiMemberCollector, IMemoryLogger memoryLogger)
    {
        _logger = logger;
        _syncWorkerService = syncWorkerService;
        _syncErrorController = syncErrorController;
        _syncMemberFinalizationService = syncMemberFinalizationService;
        _localPathService = localPathService;
        _l2RMissedElementMover = l2RMissedElementMover;
        _syncDataStore = syncDataStore;
        _mapper = mapper;
        _apiMemberCollector = apiMemberCollector;
        _memoryLogger = memoryLogger;
    }

    public async Task DoSyncPass2(ISyncSession syncSession, CancellationToken ct, LocalMember? parentLocalMember,
        LocalMember? localMember,
        string localMemberPath)
    {
        // Cancellation is checked here and before each child, so a cancelled token ends the whole
        // recursion with an exception.
        ct.ThrowIfCancellationRequested();

        // Collects IsMemberModified and OperationExecutionResult across the steps below and is
        // handed to whichever finalization call ends this member.
        var result = new SyncOperationResult();

        var isL2RCreate = false;
        ApiMember? apiMember;
        if (ExistsLocallyOnly(localMember) || IsIncompleteCryptUpload(localMember))
        {
            // The create result supplies the remote member used in every later step.
            var l2RCreateResult = await _syncWorkerService.L2RCreateHandling(parentLocalMember, localMember, ct,
                localMemberPath);
            apiMember = l2RCreateResult.ApiMember;
            isL2RCreate = true;

            result.IsMemberModified = l2RCreateResult.IsMemberModified;

            // On failure the helper has already finalized the member, so this method only logs and
            // leaves.
            if (ReturnWhenErrorOccured(localMember, localMemberPath, l2RCreateResult, apiMember, result))
            {
                _logger.Info($"L2RCreate for '{localMember.Name}', Luid: '{localMember.Luid}' failed.");
                return;
            }
        }
        else
        {
            // A null result here is read further down as a missed L2R move.
            apiMember = _apiMemberCollector.Get(localMember.Pid);
        }

        if (ShouldCheckNextLowerHierarchy(localMember, apiMember, isL2RCreate))
        {
            // The Chash is cleared before the children run, and the member counts as modified even
            // if no child changes.
            HandleChangedChashAndUpdateResult(localMember, result);
            await RecursiveSyncPass2(syncSession, ct, localMember);
            _memoryLogger.TakeSnapshot(MemoryMeasurePoint.SyncPass2);
        }

        // This check also covers an L2R create that returned no remote member without reporting a
        // failure.
        if (IsMissedL2RMove(apiMember))
        {
            // If the mover handles the member, both the local deletion and the finalization are
            // skipped.
            if (await _l2RMissedElementMover.HandleMissedL2RMove(localMember))
            {
                _logger.Info("Skipped R2L Deletion due to missed L2R Move for " + localMember.Pid);
                return;
            }

            // The deletion result overwrites the modified flag and operation result set earlier.
            RemoveLocalMemberAfterRemoteDeletionAndUpdateResult(localMember, result, localMemberPath);

            _syncMemberFinalizationService.FinalizeR2LDelete(localMember, result, localMemberPath);
            return;
        }


        _syncMemberFinalizationService.FinalizeSyncPass2(localMember, result, localMemberPath);
    }

    private static bool IsMissedL2RMove(ApiMember? apiMember)
    {
        return apiMember == null;
    }

    private static bool ExistsLocallyOnly(LocalMember? localMember)
    {
        // A whitespace-only Pid counts as missing, so the member is treated as never uploaded.
        return string.IsNullOrWhiteSpace(localMember.Pid);
    }

    private bool ReturnWhenErrorOccured(LocalMember localMember, string? localMemberPath, SyncOperationResult serviceResult,
        ApiMember? apiMember, SyncOperationResult result)
    {
        // A failed operation or a fatal error recorded for the remote Pid stops the member. The
        // service result is copied into the result before finalizing.
        if (IsOperationExecutionFailed(serviceResult) || HasFatalErrorForApiMember(apiMember))
        {
            result.OperationExecutionResult = serviceResult.OperationExecutionResult;
            _syncMemberFinalizationService.FinalizeSyncPass2(localMember, result, localMemberPath);
            return true;
        }

        return false;
    }

    private void RemoveLocalMemberAfterRemoteDeletionAndUpdateResult(LocalMember localMember, SyncOperationResult result,
        string localMemberPath)
    {
        var r2LDeleteResult = _syncWorkerService.R2LDeleteAction(localMember, localMemberPath);
        result.IsMemberModified = r2LDeleteResult.IsMemberModified;
        result.OperationExecutionResult = r2LDeleteResult.OperationExecutionResult;
    }

    /// <summary>
    /// Children are awaited one after another, and the current member becomes their parent
    /// argument.
    /// </summary>
    private async Task RecursiveSyncPass2(ISyncSession syncSession, CancellationToken ct, LocalMember localMember)
    {
        var childMembers = GetRelevantLocalChildMembers(localMember);
        foreach (var childMember in childMembers)
        {
            ct.ThrowIfCancellationRequested();
            var childLocalMemberPath = _localPathService.GetLocalPath(childMember);
            await DoSyncPass2(syncSession, ct, localMember, childMember, childLocalMemberPath);
        }
    }

    /// <summary>
    /// The stored children as new LocalMember objects; key and overflow files are left out, since
    /// they travel with their crypt member.
    /// </summary>
    private List<LocalMember> GetRelevantLocalChildMembers(LocalMember localMember)
    {
        // ToList materializes the mapped children before any of them is processed.
        return _syncDataStore.GetLocalChildrenById(localMember.Id)
            .Where(child => !child.IsAnyCryptKey() && !child.IsAnyOverflowFile())
            .Select(child => _mapper.Map<LocalMember>(child))
            .ToList();
    }

    private void HandleChangedChashAndUpdateResult(LocalMember? localMember, SyncOperationResult result)
    {
        InvalidateCloudMemberChash(localMember.Pid);
        result.IsMemberModified = true;
    }

    private static bool ShouldCheckNextLowerHierarchy(LocalMember localMember,
        ApiMember? apiMember, bool isL2RCreate)
    {
        // The null test comes first and guards the later Chash and Readable reads. Files, matching
        // hashes, unreadable folders and folders whose children were not fetched are never
        // descended into. Example: a readable folder with a different Chash and fetched children
        // returns true.
        if (apiMember == null
            || localMember.IsFile
            || localMember.Chash == apiMember.Chash
            || !apiMember.Readable || PreventR2LDeletion(apiMember, isL2RCreate))
        {
            return false;
        }

        return true;
    }

    private static bool IsIncompleteCryptUpload(LocalMember localMember)
    {
        // A crypt member with a Luid but no KeyId is routed through create handling again.
        return localMember.IsCrypt && localMember.Luid != null && localMember.KeyId == null;
    }

    private static bool IsOperationExecutionFailed(SyncOperationResult result)
    {
        // Only the Failed value counts; any other result lets processing continue.
        return result.OperationExecutionResult == OperationExecutionResult.Failed;
    }

    private bool HasFatalErrorForApiMember(ApiMember? apiMember)
    {
        // A missing remote member never counts as a fatal error.
        return apiMember != null &&
               _syncErrorController.HasFatalErrorForMemberByApiPath(apiMember.Pid);
    }

    private static bool PreventR2LDeletion(ApiMember apiMember, bool isL2RCreate)
    {
        // if either the parent folder or additionally the remote folder is not completely fetched the download element is null
        // because the content is not yet fetched therefore no one could be deleted. In this case we simply check the next lower hierarchy
        return !apiMember.FetchedChildrenInSyncPass1 && !isL2RCreate;
    }

    private void InvalidateCloudMemberChash(string pid)
    {
        var cloudMember = _syncDataStore.FindCloudByPid(pid);
        // A Pid with no stored cloud record is ignored.
        if (cloudMember != null)
        {
            cloudMember.Chash = null;
            _syncDataStore.Update(cloudMember);
        }
    }
}
