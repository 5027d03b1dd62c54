/*
 * Carries out a local rename or move on the remote side and records the outcome in the sync store.
 * RenameMove looks up the local member's new parent. When none is found it skips the work and
 * reports the member as unmodified; otherwise it flags the cloud member, runs the strategy, and
 * copies the returned path, pid and nhash into both the api and cloud members. Failures are sorted
 * by type: insufficient storage is recorded and rethrown, a 409 conflict renames the local member
 * to a conflict name, other web errors record an error (with a separate case for team-folder
 * renames), timeouts become a service-unavailable ApiException, and anything else yields a Failed
 * result.
 */
using System;
using System.Net;
using System.Threading.Tasks;
using Common.DB.Models;
using Common.DB.Models.BaseModels;
using Common.Enumerations;
using Common.Logging;
using Common.UserManagement;
using Core.API;
using Core.Services;
using Core.Utils;
using Sync.Persistence;
using Sync.Synchronization;
using Sync.Synchronization.SyncEngine;
using Sync.SyncEngine;
using Sync.SyncTemplates;

namespace Sync.Services;

public class RenameMoveRemotelyService : IRenameMoveRemotelyService
{
    private readonly IConflictSolver _conflictSolver;
    private readonly IHashSyncService _hashSyncService;
    private readonly ILogger _logger;
    private readonly ISyncDataStore _syncDataStore;
    private readonly ISyncErrorController _syncErrorController;
    private readonly ISyncStrategyFactory _syncStrategyFactory;
    private readonly IUserCache _userCache;
    private readonly IWebExceptionAnalyzer _webExceptionAnalyzer;

    public RenameMoveRemotelyService(
        ILogger logger,
        IHashSyncService hashSyncService,
        ISyncStrategyFactory syncStrategyFactory,
        ISyncErrorController syncErrorController,
        IWebExceptionAnalyzer webExceptionAnalyzer,
        IConflictSolver conflictSolver,
        ISyncDataStore syncDataStore,
        IUserCache userCache)
    {
        _logger = logger;
        _hashSyncService = hashSyncService;
        _syncStrategyFactory = syncStrategyFactory;
        _syncErrorController = syncErrorController;
        _webExceptionAnalyzer = webExceptionAnalyzer;
        _conflictSolver = conflictSolver;
        _syncDataStore = syncDataStore;
        _userCache = userCache;
    }

    public async Task<SyncOperationResult> RenameMove(SyncPassWorkItem item)
    {
        SyncOperationResult result = new();
        try
        {
            // A null ParentId or an id with no stored local member both lead to the skip branch.
            var newLocalMemberParent = GetLocalMemberParent(item.LocalMember.ParentId);
            if (newLocalMemberParent != null)
            {
                await ParentNhashChangedLocally(item, newLocalMemberParent);
                result.IsMemberModified = true;
            }
            else
            {
                _logger.Info($"L2RRenameMove: Did not find parent by Id '{item.LocalMember.ParentId}' for '{item.LocalMember.Name}'. Skipping L2RRenameMove.");
                result.IsMemberModified = false;
            }
        }
        catch (InsufficientStorageException)
        {
            // Recorded for the item, then rethrown so the caller also sees it.
            _syncErrorController.AddError(OperationExecutionError.InsufficientStorage, item);
            throw;
        }
        catch (WebException webException)
        {
            // A 409 is handled by renaming the local member to a conflict name; if that fails, a
            // conflict error is recorded instead.
            if (_webExceptionAnalyzer.IsConflict409(webException))
            {
                try
                {
                    _conflictSolver.RenameToConflict(item.LocalMember);
                }
                catch (ConflictSolvingException ex)
                {
                    _logger.Info("L2RRenameMove: Failed to resolve conflict: " + ex.Message);
                    _syncErrorController.AddByLocalMember(OperationExecutionError.Conflict, item.LocalMember);
                }

                // Returns the initial result without setting IsMemberModified or a failure state.
                return result;
            }

            _logger.Warn("L2RRenameMove failed", webException);
            AddErrorForWebException(item, webException);
            return GenerateServiceResultError();
        }
        catch (TimeoutException)
        {
            _logger.Error("Timeout Exception. Service is not available");
            // A timeout is not recorded per item; it is rethrown as an ApiException marked
            // ServiceNotAvailable.
            throw new ApiException
            {
                ApiError = ApiErrorState.ServiceNotAvailable
            };
        }
        catch (Exception ex)
        {
            _logger.Error("L2RRenameMove failed", ex);
            _syncErrorController.AddError(OperationExecutionError.RenameMoveException, item);
            return GenerateServiceResultError();
        }

        return result;
    }

    /// <summary>
    /// A team-folder rename is one where the member sits directly under the local root, team-folder
    /// sync is enabled, and the cloud name is not "users".
    /// </summary>
    private bool IsRenameOfTeamFolder(SyncPassWorkItem item)
    {
        var localMember = item.LocalMember;
        var cloudMember = item.CloudMember;

        return IsInRoot(localMember) && IsTeamFolderEnabled() && !IsUsersFolder(cloudMember);
    }

    private bool IsInRoot(IReadonlyLocalMember localMember)
    {
        var root = _syncDataStore.GetLocalRoot();
        // Static Equals also handles a null parent without throwing.
        return Equals(_syncDataStore.GetParentOf(localMember), root);
    }

    private bool IsTeamFolderEnabled()
    {
        return _userCache.GetCurrentUser().IsTeamFolderSyncEnabled;
    }

    private static bool IsUsersFolder(IReadonlyBaseMember cloudMember)
    {
        return cloudMember.Name == "users";
    }

    private void AddErrorForWebException(SyncPassWorkItem item, WebException we)
    {
        if (IsRenameOfTeamFolder(item))
        {
            _syncErrorController.AddError(OperationExecutionError.InvalidTeamFolderRename, item);
        }
        else
        {
            _syncErrorController.AddError(_webExceptionAnalyzer.ExtractOperationExecutionError(we), item);
        }
    }

    private LocalMember GetLocalMemberParent(long? parentId)
    {
        if (parentId == null)
        {
            return null;
        }

        return _syncDataStore.FindLocalById(parentId.Value);
    }

    private async Task ParentNhashChangedLocally(SyncPassWorkItem item, LocalMember newLocalMemberParent)
    {
        // The pending flag is saved before the remote call and cleared only in UpdateCloudMember,
        // so it stays true if the strategy throws.
        item.CloudMember.L2RRenameMovePending = true;
        _syncDataStore.Update(item.CloudMember);
        var apiMember = await _syncStrategyFactory.GetRenameMoveRemotelyStrategy(item.LocalMember)
            .RenameMoveAsync(item.ApiMember, item.CloudMember, item.LocalMember, newLocalMemberParent);
        var newNhash = apiMember.Nhash;
        var newPath = apiMember.Path;
        var newPid = apiMember.Pid;

        // Both updates use the values returned by the server, not locally derived ones.
        UpdateApiMember(item.ApiMember, item.LocalMember, newPath, newLocalMemberParent, newPid, newNhash);
        UpdateCloudMember(item.LocalMember, item.CloudMember, newLocalMemberParent, newPid, newNhash);
    }

    private void UpdateCloudMember(LocalMember localMember, CloudMember cloudMember, LocalMember newLocalMemberParent,
        string newPid, string newNhash)
    {
        // The cloud name takes the local member's ApiName form.
        cloudMember.Name = localMember.ApiName();
        cloudMember.ParentPid = newLocalMemberParent.Pid;

        // Computed after the new name and parent pid are assigned, so the hash uses them.
        cloudMember.Mhash = _hashSyncService.GetMhash(cloudMember);
        cloudMember.Nhash = newNhash;

        cloudMember.L2RRenameMovePending = false;
        cloudMember.Pid = newPid;
        _syncDataStore.Update(cloudMember);
    }

    /// <summary>
    /// Changes only the in-memory api member; nothing here saves it to the store.
    /// </summary>
    private void UpdateApiMember(ApiMember apiMember, LocalMember localMember, string newPath,
        LocalMember newLocalMemberParent, string newPid, string newNhash)
    {
        apiMember.LocalName = localMember.Name;
        apiMember.Name = localMember.ApiName();
        apiMember.Path = newPath;
        apiMember.ParentPid = newLocalMemberParent.Pid;
        apiMember.Mhash = _hashSyncService.GetMhash(apiMember);
        apiMember.Nhash = newNhash;
        apiMember.Pid = newPid;
    }

    /// <summary>
    /// The failure result carries only OperationExecutionResult.Failed; other fields keep their
    /// defaults.
    /// </summary>
    private static SyncOperationResult GenerateServiceResultError()
    {
        return new SyncOperationResult { OperationExecutionResult = OperationExecutionResult.Failed };
    }
}
