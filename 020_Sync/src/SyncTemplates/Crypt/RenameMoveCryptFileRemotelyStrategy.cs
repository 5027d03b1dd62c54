/*
 * Renames or moves an encrypted file remotely together with its key file and optional overflow
 * file, then stores the updated metadata. RenameMoveAsync checks that the local member has a
 * parent and a key file. It reads the previous parent mtimes once and uses them for both the
 * key-file move and the data-file move. The key file is moved and re-uploaded into the new parent.
 * The old overflow file is deleted, and a new one is uploaded when one exists locally. Only then
 * is the data file itself moved. The server's answer becomes the returned ApiMember and feeds the
 * metadata written in one store call.
 */
using AutoMapper;
using Common;
using Common.Adapter;
using Common.DB.Models;
using Common.DB.Models.BaseModels;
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
using System.Net;

namespace Sync.SyncTemplates.Crypt
{
    public class RenameMoveCryptFileRemotelyStrategy : IRenameMoveRemotelyStrategy
    {
        private readonly IApiMemberCollector _apiMemberCollector;
        private readonly IApiService _apiService;
        private readonly ICryptMemberAnalyzer _cryptMemberAnalyzer;
        private readonly ICryptMemberProvider _cryptMemberProvider;
        private readonly IDateTimeFactory _dateTimeFactory;
        private readonly IMapper _mapper;
        private readonly IMetadataApiNameProvider _metadataApiNameProvider;
        private readonly IMetadataApiPathProvider _metadataApiPathProvider;
        private readonly IMetadataCollector _metadataCollector;
        private readonly IRemoteParentMtimeProvider _parentMtimeProvider;
        private readonly ISyncDataStore _syncDataStore;
        private readonly IWebExceptionAnalyzer _webExceptionAnalyzer;
        private readonly ILogger _logger;

        public RenameMoveCryptFileRemotelyStrategy(IApiService apiService, IRemoteParentMtimeProvider parentMtimeProvider, IDateTimeFactory dateTimeFactory, ICryptMemberAnalyzer cryptMemberAnalyzer, ICryptMemberProvider cryptMemberProvider, IMapper mapper, IMetadataCollector metadataCollector, IMetadataApiNameProvider metadataApiNameProvider, IWebExceptionAnalyzer webExceptionAnalyzer, IMetadataApiPathProvider metadataApiPathProvider, ILogger logger, ISyncDataStore syncDataStore, IApiMemberCollector apiMemberCollector)
        {
            _apiService = apiService;
            _parentMtimeProvider = parentMtimeProvider;
            _dateTimeFactory = dateTimeFactory;
            _cryptMemberAnalyzer = cryptMemberAnalyzer;
            _cryptMemberProvider = cryptMemberProvider;
            _mapper = mapper;
            _metadataCollector = metadataCollector;
            _metadataApiNameProvider = metadataApiNameProvider;
            _webExceptionAnalyzer = webExceptionAnalyzer;
            _metadataApiPathProvider = metadataApiPathProvider;
            _logger = logger;
           _syncDataStore = syncDataStore;
            _apiMemberCollector = apiMemberCollector;
        }

        public async Task<ApiMember> RenameMoveAsync(ApiMember apiMember, CloudMember cloudMember, LocalMember localMember, LocalMember newParent)
        {
            _logger.Info($"L2RRenameMove crypt file | OldName '{apiMember.Name}', NewCryptName '{localMember.EncryptedName}' ('{localMember.Name}'), OldParentPid '{apiMember.ParentPid}', NewParentPid '{newParent.Pid}'");

            // Throws ArgumentException before any remote work if ParentId or KeyId is missing;
            // later code uses KeyId with the null-forgiving operator on this basis.
            GuardLocalMember(localMember);

            // The mtimes stay as Unix values here and are shared by the key file move and the data
            // file move.
            long srcParentMtime = await _parentMtimeProvider.GetPrevousSrcParentMtime(apiMember);
            long dstParentMtime = await _parentMtimeProvider.GetPreviousRemoteDstParentMtime(apiMember, newParent, srcParentMtime);

            // The extra files are handled before the data file, key file first and then overflow;
            // an exception in either stops the method before the data file is moved.
            FileResponse newKeyFileResponse = await MoveAndUpdateKeyFile(localMember, newParent, apiMember, srcParentMtime, dstParentMtime);
            FileResponse newOverflowFileResponse = await UpdateOverflowFile(localMember, apiMember, newParent);

            // The data file is moved under its new EncryptedName to the new parent's Pid; the old
            // name and parent come from the ApiMember as it was before the move.
            FileResponse result = await _apiService.ExecuteWithAccessTokenAsync(new MoveFile(apiMember.ParentPid, newParent.Pid!, apiMember.Name, localMember.EncryptedName, srcParentMtime, dstParentMtime));
            ApiMember apiMemberAfterMove = _mapper.Map<ApiMember>(result);
            // Must run before CollectMetadata so that the collected metadata and the local member
            // see the new Pid.
            HandlePidChangeOnMove(localMember, apiMemberAfterMove);
            MetadataForUpdateCryptMember metadataForUpdate = CollectMetadata(cloudMember, localMember, apiMemberAfterMove, newKeyFileResponse, newOverflowFileResponse);
            // The flag is cleared on the object that PersistMetadata writes, so the stored cloud
            // member no longer marks the rename/move as outstanding.
            ResetRenameMovePending(metadataForUpdate.UpdatedCloudMember);

            PersistMetadata(metadataForUpdate);

            return apiMemberAfterMove;
        }

        private static void GuardLocalMember(LocalMember localMember)
        {
            if (localMember.ParentId == null)
            {
                throw new ArgumentException("RenameMoveCryptFileRemotelyStrategy: Crypt member has no parent");
            }

            if (localMember.KeyId == null)
            {
                throw new ArgumentException("RenameMoveCryptFileRemotelyStrategy: Crypt member has no keyfile");
            }
        }

        private async Task<FileResponse> MoveAndUpdateKeyFile(LocalMember localMember, LocalMember newParent, ApiMember apiMember, long srcParentMtime, long dstParentMtime)
        {
            LocalMember keyFile = _syncDataStore.FindLocalById(localMember.KeyId!.Value);
            // The remote key file name is derived from the pre-move ApiMember, which is where the
            // key file currently sits.
            string keyFileName = _metadataApiNameProvider.GetKeyFileName(apiMember);
            try
            {
                // A 404 on this move is ignored, so a key file missing at the old location does
                // not stop the rename.
                await _apiService.ExecuteWithAccessTokenAsync(new MoveFile(apiMember.ParentPid, newParent.Pid!, keyFileName, keyFile.EncryptedName, srcParentMtime, dstParentMtime));
            }
            catch (WebException ex) when (_webExceptionAnalyzer.IsNotFound404(ex))
            {
            }
            // Uploads the local key file bytes under its EncryptedName into the new parent whether
            // or not the move above found the file; this response is the one kept for the
            // metadata.
            return await _apiService.ExecuteWithAccessTokenAsync(new PutFileFromBufferByPid(parentPid: newParent.Pid!, keyFile.EncryptedName, keyFile.EncryptedBytes, _dateTimeFactory.UtcNow.Instance, localMember.ModificationTime));
        }

        private async Task<FileResponse?> UpdateOverflowFile(LocalMember localMember, ApiMember apiMember, LocalMember newParent)
        {
            // The old overflow file is removed before the new one is written; the result is null
            // when the member has no local overflow file.
            await RemoveOldOverflowFile(localMember, apiMember);

            return await UploadNewOverflowFile(localMember, newParent);
        }

        private async Task RemoveOldOverflowFile(LocalMember localMember, ApiMember apiMember)
        {
            // Deletion is attempted only when the pre-move ApiMember needs an overflow file; a 404
            // means it is already gone and is ignored.
            if (_cryptMemberAnalyzer.RequiresOverflow(apiMember))
            {
                try
                {
                        // The overflow file is deleted by a path built from the old ApiMember, not
                        // moved, and is uploaded afresh afterwards.
                        await _apiService.ExecuteWithAccessTokenAsync(new DeleteFileByPath(_metadataApiPathProvider.GetOverflowFilePath(apiMember), localMember.UnixMtime()));
                }
                catch (WebException ex) when (_webExceptionAnalyzer.IsNotFound404(ex))
                {
                }
            }
        }

        private async Task<FileResponse?> UploadNewOverflowFile(LocalMember localMember, LocalMember newParent)
        {
            // If OverflowId yields no local member, nothing is uploaded and null is returned.
            LocalMember? overFlowFile = _cryptMemberProvider.GetLocalMember(localMember.OverflowId);

            return overFlowFile != null ? await _apiService.ExecuteWithAccessTokenAsync(new PutFileFromBufferByPid(parentPid: newParent.Pid!, overFlowFile.EncryptedName, overFlowFile.EncryptedBytes, _dateTimeFactory.UtcNow.Instance, localMember.ModificationTime)) : null;
        }

        private void HandlePidChangeOnMove(LocalMember localMember, ApiMember apiMemberAfterMove)
        {
            if (!PidChangedOnMove(localMember, apiMemberAfterMove))
                return;

            _logger.Warn($"Pid changed on crypt file move: {localMember.Pid} to {apiMemberAfterMove.Pid} for {localMember.Name}");

            // The collector is updated before localMember.Pid is overwritten, because the old
            // value is still needed as an argument.
            _apiMemberCollector.UpdateApiMemberWithChangedPid(localMember.Pid, apiMemberAfterMove);
            localMember.Pid = apiMemberAfterMove.Pid;
        }

        private static bool PidChangedOnMove(LocalMember localMember, ApiMember apiMemberAfterMove)
        {
            return localMember.Pid != apiMemberAfterMove.Pid;
        }

        private MetadataForUpdateCryptMember CollectMetadata(CloudMember oldCloudMember, LocalMember localMember, ApiMember apiMemberAfterMove, FileResponse newKeyFileResponse, FileResponse newOverflowFileResponse)
        {
            _metadataCollector.AttachCryptMetadataFromLocalMember(apiMemberAfterMove, localMember);

            // Unlike the container case, overflow metadata is built from OverflowId, the old cloud
            // member and the new overflow response, which may be null.
            return new MetadataForUpdateCryptMember
            {
                UpdatedLocalMember = localMember,
                UpdatedCloudMember = _cryptMemberProvider.GetUpdatedCloudMember(oldCloudMember, apiMemberAfterMove),
                UpdatedKeyFileMetadata = _cryptMemberProvider.GetUpdatedKeyFile(localMember.KeyId, apiMemberAfterMove, newKeyFileResponse),
                UpdatedOverflowMetadata = _cryptMemberProvider.GetUpdatedOverflowFile(localMember.OverflowId, oldCloudMember, apiMemberAfterMove, newOverflowFileResponse),
            };
        }

        private static void ResetRenameMovePending(CloudMember updatedCloudMember)
        {
            updatedCloudMember.L2RRenameMovePending = false;
        }

        private void PersistMetadata(MetadataForUpdateCryptMember metadataForUpdate)
        {
            _syncDataStore.L2RRenameMoveCryptFile(metadataForUpdate);
        }
    }
}
