/*
 * Pushes a local rename or move of a plain folder to the server in one MoveDirByPid call. It
 * passes the old and new parent pids, the old and new names, and the previous parent mtimes
 * converted to DateTime. The response is mapped to an ApiMember and returned. If the server gives
 * the folder a new pid, the cloud-member records under it are deleted recursively. The collector
 * entry stored under the old pid is then updated, and the local member's Pid is rewritten and
 * saved.
 */
using AutoMapper;
using Common.DB.Models;
using Common.DB.Models.BaseModels;
using Common.Logging;
using Core.API;
using Core.Utils;
using Sync.Persistence;
using Sync.SyncEngine;
using System;
using System.Threading.Tasks;

namespace Sync.SyncTemplates.Plain;

public class RenameMovePlainFolderRemotelyStrategy : IRenameMoveRemotelyStrategy
{
    private readonly IApiMemberCollector _apiMemberCollector;
    private readonly IApiService _apiService;
    private readonly ILogger _logger;
    private readonly IMapper _mapper;
    private readonly IRemoteParentMtimeProvider _remoteParentMtimeProvider;
    private readonly ISyncDataStore _syncDataStore;

    public RenameMovePlainFolderRemotelyStrategy(ILogger logger, IApiService apiService, IRemoteParentMtimeProvider remoteParentMtimeProvider, IMapper mapper, ISyncDataStore syncDataStore,
                                                 IApiMemberCollector apiMemberCollector)
    {
        _logger = logger;
        _apiService = apiService;
        _remoteParentMtimeProvider = remoteParentMtimeProvider;
        _mapper = mapper;
        _syncDataStore = syncDataStore;
        _apiMemberCollector = apiMemberCollector;
    }

    public async Task<ApiMember> RenameMoveAsync(ApiMember apiMember, CloudMember cloudMember, LocalMember localMember, LocalMember newParent)
    {
        _logger.Info($"L2RRenameMove plain folder | OldName '{apiMember.Name}', NewName '{localMember.Name}', OldParenPid '{apiMember.ParentPid}', NewParentPid '{newParent.Pid}'");

        var previousRemoteSrcParentMtime = await _remoteParentMtimeProvider.GetPrevousSrcParentMtime(apiMember);

        // The source mtime comes first because the destination lookup returns it unchanged when
        // the parent does not change.
        var previousRemoteDstParentMtime = await _remoteParentMtimeProvider.GetPreviousRemoteDstParentMtime(apiMember, newParent, previousRemoteSrcParentMtime);

        // MoveDirByPid takes DateTime values, so both mtimes are converted here, unlike in the
        // file variant.
        var previousUtcRemoteSrcParentMtime = DateTimeConverter.ToDateTime(previousRemoteSrcParentMtime);
        var previousUtcRemoteDstParentMtime = DateTimeConverter.ToDateTime(previousRemoteDstParentMtime);

        var moveDirByPidMethod = new MoveDirByPid(apiMember.ParentPid, newParent.Pid, apiMember.Name, localMember.Name, previousUtcRemoteSrcParentMtime, previousUtcRemoteDstParentMtime);

        var getDirInfoResponse = await _apiService.ExecuteWithAccessTokenAsync(moveDirByPidMethod);

        var apiMemberAfterMove = _mapper.Map<ApiMember>(getDirInfoResponse);

        HandlePidChangeOnMove(localMember, apiMemberAfterMove);

        return apiMemberAfterMove;
    }

    private void HandlePidChangeOnMove(LocalMember localMember, ApiMember apiMemberAfterMove)
    {
        if (!PidChangedOnMove(localMember, apiMemberAfterMove))
        {
            return;
        }

        _logger.Warn($"Pid changed on plain folder move: {localMember.Pid} to {apiMemberAfterMove.Pid} for {localMember.Name}");

        // Runs while localMember still has its old pid, before the collector and the local record
        // switch to the new pid. The file variant has no such step.
        _syncDataStore.DeleteCloudMemberChildrenRecursively(localMember);

        // The collector is updated under the old pid before that pid is overwritten on the local
        // member.
        _apiMemberCollector.UpdateApiMemberWithChangedPid(localMember.Pid, apiMemberAfterMove);
        localMember.Pid = apiMemberAfterMove.Pid;
        _syncDataStore.Update(localMember);
    }

    private static bool PidChangedOnMove(LocalMember localMember, ApiMember apiMemberAfterMove)
    {
        return localMember.Pid != apiMemberAfterMove.Pid;
    }
}
