/*
 * Renames or moves an encrypted container (a remote directory) to match the local member, then
 * records the result in the sync data store. RenameMoveAsync first uploads the container's key
 * file into the container and then moves the directory by Pid. On a 409 conflict it picks a new
 * random encrypted name, re-encrypts the key and tries again. The server's answer is mapped to an
 * ApiMember. If that ApiMember has a different Pid, cached children are dropped and the key file
 * ids are refreshed. The collected local, cloud and key-file metadata is then written in one store
 * call with the pending flag cleared.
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
using Crypt;
using Sync.Crypt;
using Sync.Persistence;
using Sync.Persistence.DataTransferObjects;
using Sync.Services;
using Sync.SyncEngine;
using Sync.SyncTemplates.Plain;
using System.Net;

namespace Sync.SyncTemplates.Crypt
{
    public class RenameMoveCryptContainerRemotelyStrategy : IRenameMoveRemotelyStrategy
    {
        private readonly IApiMemberCollector _apiMemberCollector;
        private readonly ILocalContainerIni _localContainerIni;
        private readonly ILocalPathService _localPathService;
        private readonly ILogger _logger;
        private readonly IApiService _apiService;
        private readonly IContainerEncryptor _containerEncryptor;
        private readonly IContentKeyDecryptorService _contentKeyDecryptorService;
        private readonly ICryptMemberProvider _cryptMemberProvider;
        private readonly ICryptMetaDataProvider _cryptMetaDataProvider;
        private readonly IDateTimeFactory _dateTimeFactory;
        private readonly IMapper _mapper;
        private readonly IMemberHashesInvalidator _memberHashesInvalidator;
        private readonly IMetadataCollector _metadataCollector;
        private readonly IRemoteParentMtimeProvider _parentMtimeProvider;
        private readonly ISyncDataStore _syncDataStore;
        private readonly IWebExceptionAnalyzer _webExceptionAnalyzer;

        public RenameMoveCryptContainerRemotelyStrategy(ILogger logger, IApiService apiService, IContainerEncryptor containerEncryptor, IContentKeyDecryptorService contentKeyDecryptorService, IWebExceptionAnalyzer webExceptionAnalyzer, IMemberHashesInvalidator memberHashesInvalidator, IDateTimeFactory dateTimeFactory, IRemoteParentMtimeProvider parentMtimeProvider, IMapper mapper, IMetadataCollector metadataCollector, ICryptMemberProvider cryptMemberProvider, ISyncDataStore syncDataStore, ICryptMetaDataProvider cryptMetaDataProvider, IApiMemberCollector apiMemberCollector, ILocalContainerIni localContainerIni, ILocalPathService localPathService)
        {
            _logger = logger;
            _apiService = apiService;
            _containerEncryptor = containerEncryptor;
            _contentKeyDecryptorService = contentKeyDecryptorService;
            _webExceptionAnalyzer = webExceptionAnalyzer;
            _memberHashesInvalidator = memberHashesInvalidator;
            _dateTimeFactory = dateTimeFactory;
            _parentMtimeProvider = parentMtimeProvider;
            _mapper = mapper;
            _metadataCollector = metadataCollector;
            _cryptMemberProvider = cryptMemberProvider;
            _syncDataStore = syncDataStore;
            _cryptMetaDataProvider = cryptMetaDataProvider;
            _apiMemberCollector = apiMemberCollector;
            _localContainerIni = localContainerIni;
            _localPathService = localPathService;
        }

        public async Task<ApiMember> RenameMoveAsync(ApiMember apiMember, CloudMember cloudMember, LocalMember localMember, LocalMember newParent)
        {
            _logger.Info($"L2RRenameMove container | OldName '{apiMember.Name}', NewName '{localMember.EncryptedName}' ('{localMember.Name}'), OldParentPid '{apiMember.ParentPid}', NewParentPid '{newParent.Pid}'");

            // Throws ArgumentException if the container has no KeyId, before any remote call is
            // made.
            LocalMember keyFile = GetKeyFile(localMember);

            // Both parent mtimes are read once, before the loop, so every retry sends the same
            // values; the destination lookup also receives the source value.
            long srcParentUnixMtime = await _parentMtimeProvider.GetPrevousSrcParentMtime(apiMember);
            long dstParentUnixMtime = await _parentMtimeProvider.GetPreviousRemoteDstParentMtime(apiMember, newParent, srcParentUnixMtime);
            DateTime srcParentMtime = DateTimeConverter.ToDateTime(srcParentUnixMtime);
            DateTime dstParentMtime = DateTimeConverter.ToDateTime(dstParentUnixMtime);
            GetDirInfoResponse? result = null;
            FileResponse? keyFileResponse = null;
            bool success = false;
            // Repeats until the move is accepted; only a 409 conflict is retried, and any other
            // exception propagates to the caller.
            while (!success)
            {
                // The key file is uploaded on every pass, so after a conflict the bytes
                // re-encrypted by RegenerateNameAndKey reach the server before the next move
                // attempt.
                keyFileResponse = await UpdateKeyFile(localMember, keyFile);

                try
                {
                    result = await _apiService.ExecuteWithAccessTokenAsync(new MoveDirByPid(apiMember.ParentPid, newParent.Pid!, apiMember.Name, localMember.EncryptedName, srcParentMtime, dstParentMtime));
                    // The local member, including any name regenerated in earlier passes, is
                    // written to the store only after the move is accepted.
                    UpdateEncryptedNameOf(localMember);
                    
                    success = true;
                }
                catch (WebException ex) when (_webExceptionAnalyzer.IsConflict409(ex))
                {
                    // A 409 is treated as a name clash at the destination: a new random name and
                    // matching key bytes are prepared and the loop runs again.
                    RegenerateNameAndKey(localMember, keyFile);
                }
            }

            ApiMember apiMemberAfterMove = _mapper.Map<ApiMember>(result);
            // Must run before CollectMetadata, which overwrites localMember.Pid; the Pid
            // comparison relies on the old value still being present.
            await HandlePidChangeOnMove(localMember, apiMemberAfterMove, keyFileResponse);
            MetadataForUpdateCryptMember metadataForUpdate = CollectMetadata(cloudMember, localMember, apiMemberAfterMove, keyFileResponse);
            // The flag is cleared on the object that PersistMetadata writes, so the stored cloud
            // member no longer marks the rename/move as outstanding.
            ResetRenameMovePending(metadataForUpdate.UpdatedCloudMember);

            PersistMetadata(metadataForUpdate);

            return apiMemberAfterMove;
        }

        private static bool PidChangedOnMove(LocalMember localMember, ApiMember apiMemberAfterMove)
        {
            return localMember.Pid != apiMemberAfterMove.Pid;
        }

        private async Task HandlePidChangeOnMove(LocalMember localMember, ApiMember apiMemberAfterMove, FileResponse keyFileResponse)
        {
            if (!PidChangedOnMove(localMember, apiMemberAfterMove))
            {
                return;
            }

            _logger.Warn($"Pid changed on move: {localMember.Pid} to {apiMemberAfterMove.Pid} for {localMember.Name}");

            // Cached cloud entries below the container are removed because they were recorded
            // under the old Pid.
            _syncDataStore.DeleteCloudMemberChildrenRecursively(localMember);

            // The key file was uploaded into the container under its old Pid, so its response ids
            // are replaced with the ones the server reports for the moved container's key file.
            GetMetadataResponse getMetadataResponse = await _cryptMetaDataProvider.GetKeyFileMetaData(apiMemberAfterMove);
            keyFileResponse.Id = getMetadataResponse.Id!;
            keyFileResponse.ParentId = getMetadataResponse.ParentPid!;

            _apiMemberCollector.UpdateApiMemberWithChangedPid(localMember.Pid, apiMemberAfterMove);
        }

        private async Task<FileResponse> UpdateKeyFile(LocalMember localMember, LocalMember keyFile)
        {
            // The key file's parent is the container itself (localMember.Pid), not the container's
            // parent, so the key file travels with the directory move.
            return await _apiService.ExecuteWithAccessTokenAsync(new PutFileFromBufferByPid(parentPid: localMember.Pid!, keyFile.EncryptedName, keyFile.EncryptedBytes, _dateTimeFactory.UtcNow.Instance, localMember.ModificationTime));
        }

        private void UpdateEncryptedNameOf(LocalMember localMember)
        {
            // Writes the whole local member, which carries any EncryptedName set by
            // RegenerateNameAndKey.
            _syncDataStore.Update(localMember);
        }

        private LocalMember GetKeyFile(LocalMember localMember)
        {
            if (localMember.KeyId == null)
            {
                throw new ArgumentException("RenameMoveCryptFolderRemotelyStrategy: Crypt member has no keyfile");
            }

            return _syncDataStore.FindLocalById(localMember.KeyId.Value);
        }

        /// <summary>
        /// Order matters: the new EncryptedName must be set before EncryptContainerKey, which takes
        /// both the plain and the encrypted name. Example: after a conflict on name A, a random
        /// name B is chosen, the INI on disk is rewritten to B, hashes are marked renamed, and the
        /// key bytes are re-encrypted for B.
        /// </summary>
        private void RegenerateNameAndKey(LocalMember localMember, LocalMember keyMember)
        {
            // The content key is decrypted first because the key file is rebuilt from it for the
            // new name.
            ContentKey key = _contentKeyDecryptorService.DecryptMemberKeyRecursively(localMember);

            localMember.EncryptedName = _containerEncryptor.GetRandomizedName();

            UpdateIni(localMember);

            _memberHashesInvalidator.Renamed(localMember);

            keyMember.EncryptedBytes = _containerEncryptor.EncryptContainerKey(key, localMember.Name, localMember.EncryptedName);

            // The key file is a child of the container and its bytes just changed, so the
            // container's child-content hashes are invalidated as well.
            _memberHashesInvalidator.ChildContentChangedOf(localMember);
        }

        private void UpdateIni(LocalMember localMember)
        {
            string? localPath = _localPathService.GetLocalPath(localMember);

            // With a null or empty local path the INI step is skipped, and only the in-memory name
            // and key bytes change.
            if (!string.IsNullOrEmpty(localPath))
            {
                _localContainerIni.ResetAndSave(localPath, localMember.EncryptedName);
            }
        }

        private MetadataForUpdateCryptMember CollectMetadata(CloudMember oldCloudMember, LocalMember localMember, ApiMember apiMemberAfterMove, FileResponse newKeyFileResponse)
        {
            _metadataCollector.AttachCryptMetadataFromLocalMember(apiMemberAfterMove, localMember);

            // From here the local member carries the Pid returned by the move, and the persisted
            // metadata uses that Pid.
            localMember.Pid = apiMemberAfterMove.Pid;

            // No overflow data is produced for a container here; an empty OverflowFileMetadata
            // fills that slot.
            return new MetadataForUpdateCryptMember
            {
                UpdatedLocalMember = localMember,
                UpdatedCloudMember = _cryptMemberProvider.GetUpdatedCloudMember(oldCloudMember, apiMemberAfterMove),
                UpdatedKeyFileMetadata = _cryptMemberProvider.GetUpdatedKeyFile(localMember.KeyId, apiMemberAfterMove, newKeyFileResponse),
                UpdatedOverflowMetadata = new OverflowFileMetadata()
            };
        }

        private static void ResetRenameMovePending(CloudMember updatedCloudMember)
        {
            updatedCloudMember.L2RRenameMovePending = false;
        }

        private void PersistMetadata(MetadataForUpdateCryptMember metadataForUpdate)
        {
            _syncDataStore.L2RRenameMoveCryptContainer(metadataForUpdate);
        }
    }
}
