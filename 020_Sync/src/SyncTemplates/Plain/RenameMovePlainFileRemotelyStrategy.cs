/*
 * Pushes a local rename or move of a plain file to the server in one MoveFile call. The call
 * passes the old and new parent pids, the old and new names, and the previous parent mtimes from
 * IRemoteParentMtimeProvider. The response is mapped to an ApiMember and returned. If the server
 * gives the file a different pid, the collector entry stored under the old pid is updated, and the
 * local member's Pid is rewritten and saved.
 */
using AutoMapper;
using Common.DB.Models;
using Common.DB.Models.BaseModels;
using Common.Logging;
using Core.API;
using Core.Utils;
using Sync.Persistence;
using Sync.SyncEngine;
using System.Threading.Tasks;

namespace Sync.SyncTemplates.Plain;

public class RenameMovePlainFileRemotelyStrategy : IRenameMoveRemotelyStrategy
{
    private readonly IApiMemberCollector _apiMemberCollector;
    private readonly IApiService _apiService;
    private readonly ILogger _logger;
    private readonly IMapper _mapper;
    private readonly IRemoteParentMtimeProvider _remoteParentMtimeProvider;
    private readonly ISyncDataStore _syncDataStore;

    public RenameMovePlainFileRemotelyStrategy(IApiService apiService, ILogger logger, IRemoteParentMtimeProvider remoteParentMtimeProvider, IMapper mapper, ISyncDataStore syncDataStore, IApiMemberCollector apiMemberCollector)
    {
        _apiService = apiService;
        _logger = logger;
        _remoteParentMtimeProvider = remoteParentMtimeProvider;
        _mapper = mapper;
        _syncDataStore = syncDataStore;
        _apiMemberCollector = apiMemberCollector;
    }

    public async Task<ApiMember> RenameMoveAsync(ApiMember apiMember, CloudMember cloudMember, LocalMember localMember, LocalMember newParent)
    {
        // The old name and parent come from apiMember. The new name comes from localMember and the
        // target parent from newParent.
        _logger.Info($"L2RRenameMove plain file | OldName '{apiMember.Name}', NewName '{localMember.Name}', OldParentPid '{apiMember.ParentPid}', NewParentPid '{newParent.Pid}'");

        var previousRemoteSrcParentMtime = await _remoteParentMtimeProvider.GetPrevousSrcParentMtime(apiMember);
        // The source mtime is fetched first because the destination lookup may reuse it.
        var previousRemoteDstParentMtime = await _remoteParentMtimeProvider.GetPreviousRemoteDstParentMtime(apiMember, newParent, previousRemoteSrcParentMtime);

        // The mtimes go to MoveFile as longs, while the folder variant converts them to DateTime.
        var moveFileMethod = new MoveFile(apiMember.ParentPid, newParent.Pid, apiMember.Name, localMember.Name, previousRemoteSrcParentMtime, previousRemoteDstParentMtime, OnExistAction.Nothing);

        var fileResponse = await _apiService.ExecuteWithAccessTokenAsync(moveFileMethod);

        var apiMemberAfterMove = _mapper.Map<ApiMember>(fileResponse);

        HandlePidChangeOnMove(localMember, apiMemberAfterMove);

        return apiMemberAfterMove;
    }

    private void HandlePidChangeOnMove(LocalMember localMember, ApiMember apiMemberAfterMove)
    {
        if (!PidChangedOnMove(localMember, apiMemberAfterMove))
        {
            return;
        }

        _logger.Warn($"Pid changed on plain file move: {localMember.Pid} to {apiMemberAfterMove.Pid} for {localMember.Name}");

        // The collector is updated before localMember.Pid is overwritten, because it is looked up
        // by the old pid.
        _apiMemberCollector.UpdateApiMemberWithChangedPid(localMember.Pid, apiMemberAfterMove);
        localMember.Pid = apiMemberAfterMove.Pid;
        _syncDataStore.Update(localMember);
    }

    private static bool PidChangedOnMove(LocalMember localMember, ApiMember apiMemberAfterMove)
    {
        return localMember.Pid != apiMemberAfterMove.Pid;
    }
}
