/*
 * Carries one encrypted folder's rename or move to the server in a fixed order. It reads the old
 * parent mtimes, deletes the old key file and any old overflow file by path, and moves and renames
 * the folder in a single call by pid. It then deals with a changed pid and uploads the new key and
 * overflow files from the local store. Last, it saves the member, its cloud record and both
 * metadata files with one data store call. The localMember passed in is changed on the way: its
 * Pid and its attached crypt metadata.
 */
using System.Net;
using AutoMapper;
using Common.Adapter;
using Common.DB.Models;
using Common.Logging;
using Core.API;
using Core.Crypt;
using Core.Services;
using Core.Utils;
using Sync.Crypt;
using Sync.Persistence;
using Sync.Persistence.DataTransferObjects;
using Sync.SyncEngine;
using Sync.SyncTemplates.Plain;

namespace Sync.SyncTemplates.Crypt
{
    /// <summary>
    /// Carries a local rename or move of an encrypted folder over to the server. The key and
    /// overflow files sit inside the folder under names derived from its name and parent key, so
    /// the old ones are deleted while the folder still has its old name and place, the folder is
    /// moved, and the new ones (already re-encrypted locally) are uploaded into it.
    /// </summary>
    public class RenameMoveCryptFolderRemotelyStrategy : IRenameMoveRemotelyStrategy
    {
        private readonly IApiMemberCollector _apiMemberCollector;
        private readonly IApiService _apiService;
        private readonly ICryptMemberAnalyzer _cryptMemberAnalyzer;
        private readonly ICryptMemberProvider _cryptMemberProvider;
        private readonly IDateTimeFactory _dateTimeFactory;
        private readonly ILogger _logger;
        private readonly IMapper _mapper;
        private readonly IMetadataApiPathProvider _metadataApiPathProvider;
        private readonly IMetadataCollector _metadataCollector;
        private readonly IRemoteParentMtimeProvider _parentMtimeProvider;
        private readonly ISyncDataStore _syncDataStore;
        private readonly IWebExceptionAnalyzer _webExceptionAnalyzer;

        public RenameMoveCryptFolderRemotelyStrategy(ILogger logger, IApiService apiService, IRemoteParentMtimeProvider parentMtimeProvider,
            IDateTimeFactory dateTimeFactory, ICryptMemberAnalyzer cryptMemberAnalyzer, ICryptMemberProvider cryptMemberProvider,
            IMapper mapper, IMetadataCollector metadataCollector, IMetadataApiPathProvider metadataApiPathProvider,
            IWebExceptionAnalyzer webExceptionAnalyzer, ISyncDataStore syncDataStore, IApiMemberCollector apiMemberCollector)
        {
            _logger = logger;
            _apiService = apiService;
            _parentMtimeProvider = parentMtimeProvider;
            _dateTimeFactory = dateTimeFactory;
            _cryptMemberAnalyzer = cryptMemberAnalyzer;
            _cryptMemberProvider = cryptMemberProvider;
            _mapper = mapper;
            _metadataCollector = metadataCollector;
            _metadataApiPathProvider = metadataApiPathProvider;
            _webExceptionAnalyzer = webExceptionAnalyzer;
            _syncDataStore = syncDataStore;
            _apiMemberCollector = apiMemberCollector;
        }

        public async Task<ApiMember> RenameMoveAsync(ApiMember apiMember, CloudMember cloudMember, LocalMember localMember, LocalMember newParent)
        {
            _logger.Info($"L2RRenameMove crypt folder | OldName '{apiMember.Name}', NewCryptName '{localMember.EncryptedName}' ('{localMember.Name}'), OldParentPid '{apiMember.ParentPid}', NewParentPid '{newParent.Pid}'");

            // Both checks run before any server call. KeyId.Value is read later when the key file
            // is loaded, and a folder without a parent or key file stops here with nothing changed
            // remotely.
            if (localMember.ParentId == null) throw new ArgumentException("RenameMoveCryptFolderRemotelyStrategy: Crypt member has no parent");
            if (localMember.KeyId == null) throw new ArgumentException("RenameMoveCryptFolderRemotelyStrategy: Crypt member has no keyfile");

            // The source parent mtime is also passed on to work out the destination one. Both are
            // turned into DateTimes for the move request.
            long srcParentMtime = await _parentMtimeProvider.GetPrevousSrcParentMtime(apiMember);
            long dstParentMtime = await _parentMtimeProvider.GetPreviousRemoteDstParentMtime(apiMember, newParent, srcParentMtime);

            // The paths are worked out from the pre-move apiMember, which still names the old
            // location.
            await DeleteIfExists(_metadataApiPathProvider.GetKeyFilePath(apiMember), localMember);
            // The old overflow file is deleted by this check on the old apiMember. The new one is
            // uploaded only if a local record exists for OverflowId, so an old overflow file can
            // be deleted without a new one, and a new one can be uploaded without an old one.
            if (_cryptMemberAnalyzer.RequiresOverflow(apiMember))
            {
                await DeleteIfExists(_metadataApiPathProvider.GetOverflowFilePath(apiMember), localMember);
            }

            // One request covers both rename and move. It names the old parent pid and the old
            // name, and sets the new parent pid and the new encrypted name.
            GetDirInfoResponse result = await _apiService.ExecuteWithAccessTokenAsync(new MoveDirByPid(apiMember.ParentPid, newParent.Pid!,
                apiMember.Name, localMember.EncryptedName, DateTimeConverter.ToDateTime(srcParentMtime), DateTimeConverter.ToDateTime(dstParentMtime)));
            ApiMember apiMemberAfterMove = _mapper.Map<ApiMember>(result);
            // Runs before the metadata is built, so localMember carries the post-move pid when it
            // is persisted.
            HandlePidChangeOnMove(localMember, apiMemberAfterMove);

            // The key file's EncryptedName and EncryptedBytes are uploaded exactly as stored
            // locally.
            LocalMember keyFile = _syncDataStore.FindLocalById(localMember.KeyId.Value);
            FileResponse newKeyFileResponse = await Upload(apiMemberAfterMove.Pid, keyFile, localMember);
            LocalMember? overflowFile = _cryptMemberProvider.GetLocalMember(localMember.OverflowId);
            // Without a local overflow record, a null response goes on to GetUpdatedOverflowFile.
            FileResponse? newOverflowFileResponse = overflowFile != null ? await Upload(apiMemberAfterMove.Pid, overflowFile, localMember) : null;

            // Crypt metadata from localMember is attached to apiMemberAfterMove before the updated
            // cloud member is derived from it.
            _metadataCollector.AttachCryptMetadataFromLocalMember(apiMemberAfterMove, localMember);
            var metadataForUpdate = new MetadataForUpdateCryptMember
            {
                UpdatedLocalMember = localMember,
                UpdatedCloudMember = _cryptMemberProvider.GetUpdatedCloudMember(cloudMember, apiMemberAfterMove),
                UpdatedKeyFileMetadata = _cryptMemberProvider.GetUpdatedKeyFile(localMember.KeyId, apiMemberAfterMove, newKeyFileResponse),
                UpdatedOverflowMetadata = _cryptMemberProvider.GetUpdatedOverflowFile(localMember.OverflowId, cloudMember, apiMemberAfterMove, newOverflowFileResponse),
            };
            // The cloud record is saved with the pending flag cleared, in the same call as the
            // other records.
            metadataForUpdate.UpdatedCloudMember.L2RRenameMovePending = false;

            _syncDataStore.L2RRenameMoveCryptFolder(metadataForUpdate);

            return apiMemberAfterMove;
        }

        /// <summary>
        /// A 404 counts as already gone.
        /// </summary>
        private async Task DeleteIfExists(string apiPath, LocalMember localMember)
        {
            // Any error other than a 404 propagates and ends RenameMoveAsync before the folder is
            // moved.
            try
            {
                await _apiService.ExecuteWithAccessTokenAsync(new DeleteFileByPath(apiPath, localMember.UnixMtime()));
            }
            catch (WebException ex) when (_webExceptionAnalyzer.IsNotFound404(ex))
            {
            }
        }

        private Task<FileResponse> Upload(string folderPid, LocalMember metadataFile, LocalMember localMember)
        {
            // The upload gets the current UTC time and the folder's modification time, not the
            // metadata file's own.
            return _apiService.ExecuteWithAccessTokenAsync(new PutFileFromBufferByPid(parentPid: folderPid, metadataFile.EncryptedName,
                metadataFile.EncryptedBytes, _dateTimeFactory.UtcNow.Instance, localMember.ModificationTime));
        }

        /// <summary>
        /// A folder that got a new Pid loses its cached children under the old one; the collector
        /// learns the change before the old Pid is overwritten.
        /// </summary>
        private void HandlePidChangeOnMove(LocalMember localMember, ApiMember apiMemberAfterMove)
        {
            // With an unchanged pid, nothing in the store or collector is touched.
            if (localMember.Pid == apiMemberAfterMove.Pid) return;

            _logger.Warn($"Pid changed on crypt folder move: {localMember.Pid} to {apiMemberAfterMove.Pid} for {localMember.Name}");
            // Both calls run while localMember.Pid still holds the old pid.
            _syncDataStore.DeleteCloudMemberChildrenRecursively(localMember);
            _apiMemberCollector.UpdateApiMemberWithChangedPid(localMember.Pid, apiMemberAfterMove);
            localMember.Pid = apiMemberAfterMove.Pid;
        }
    }
}
