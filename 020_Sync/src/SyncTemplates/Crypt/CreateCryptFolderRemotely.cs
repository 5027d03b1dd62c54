/*
 * Creates the remote, encrypted counterpart of a local folder that has a parent. It encrypts the
 * folder name with the parent's decrypted content key, then either creates the directory or, if
 * the member already has a Pid, fetches its metadata. It then uploads a newly generated folder
 * key, encrypted under the parent key, into that directory, followed by an overflow file when name
 * encryption produced one. The steps must run in this order because the key and overflow uploads
 * need the folder's Pid, and the parent key feeds both name and key encryption. All results are
 * handed to the crypt metadata persister in one call at the end.
 */
using Autofac;
using Common.DB.Models;
using Common.Extensions;
using Common.Logging;
using Core.API;
using Core.Crypt;
using Crypt;
using Sync.Crypt;
using Sync.Persistence;
using Sync.SyncEngine;
using AutoMapper;
using Sync.Synchronization;

namespace Sync.SyncTemplates.Crypt
{
    public class CreateCryptFolderRemotely : ICreateFolderRemotelyStrategy
    {
        private readonly IApiService _apiService;
        private readonly IContentKeyDecryptorService _contentKeyDecryptorService;
        private readonly IContentKeyEncryptor _contentKeyEncryptor;
        private readonly IContentKeyGenerator _contentKeyGenerator;
        private readonly IContentNameEncryptor _contentNameEncryptor;
        private readonly ICryptMetaDataPersister _cryptMetaDataPersister;
        private readonly ILogger _logger;
        private readonly IMapper _mapper;
        private readonly IMemberHashesInvalidator _memberHashesInvalidator;
        private readonly ISyncDataStore _syncDataStore;
        private readonly ISyncStateMachine _syncStateMachine;

        public CreateCryptFolderRemotely(IContentKeyDecryptorService contentKeyDecryptorService,
            IContentNameEncryptor contentNameEncryptor, IApiService apiService,
            IContentKeyGenerator contentKeyGenerator,
            IContentKeyEncryptor contentKeyEncryptor, ISyncDataStore syncDataStore, IMapper mapper, 
            IMemberHashesInvalidator memberHashesInvalidator, ICryptMetaDataPersister cryptMetaDataPersister,
            ILogger logger, ISyncStateMachine syncStateMachine)
        {
            _contentKeyDecryptorService = contentKeyDecryptorService;
            _contentNameEncryptor = contentNameEncryptor;
            _apiService = apiService;
            _contentKeyGenerator = contentKeyGenerator;
            _contentKeyEncryptor = contentKeyEncryptor;
            _syncDataStore = syncDataStore;
            _mapper = mapper;
            _memberHashesInvalidator = memberHashesInvalidator;
            _cryptMetaDataPersister = cryptMetaDataPersister;
            _logger = logger;
            _syncStateMachine = syncStateMachine;
        }

        /// <summary>
        /// Folders without a parent are rejected with an ArgumentException; the message points them
        /// to a container strategy instead. IsCrypt is set on the in-memory member before any
        /// remote call, so it stays set even if a later step throws.
        /// </summary>
        public async Task<HandleFileFolderResult> Create(string parentPid, LocalMember localMember)
        {
            _logger.Info($"L2RCreate crypt folder '{localMember.Name}', Luid: '{localMember.Luid}'");

            if (!localMember.HasParent)
            {
                throw new ArgumentException("Folder to encrypt has no parent, should have used createContainer strategy");
            }

            localMember.IsCrypt = true;

            // The same parent key is used twice, to encrypt the folder name and to encrypt the new
            // folder key, so it is resolved once up front.
            var parentKey = _contentKeyDecryptorService.DecryptParentKeyRecursively(localMember);

            var names = GetNames(localMember, parentKey);

            var apiMember = await CreateFolderOrFetchMetadata(parentPid, localMember, names);
            var cloudMember = CreateCloudMemberForFolder(apiMember);

            var keyFile = CreateFolderKey(localMember, parentKey);
            // The key file goes inside the created folder, so the folder's own Pid is passed as
            // the upload's parent.
            var encryptKeyFileResponse = await UploadFolderKey(localMember, keyFile, apiMember.Pid, names);

            // Yields null when no overflow file is needed, and that null is passed on to the
            // persister as is.
            var encryptedOverflowFileResponse = await HandleOverflowData(localMember, apiMember.Pid, names);

            _cryptMetaDataPersister.L2RCreateCryptFolder(localMember, cloudMember, encryptKeyFileResponse, keyFile, encryptedOverflowFileResponse, names.OverflowData);

            return new HandleFileFolderResult { ApiMember = apiMember, CloudMember = cloudMember }; ;
        }

        private async Task<FileResponse> UploadFolderKey(LocalMember localMember, byte[] encryptedFolderKey, string parentPid, IDirName names)
        {
            var method = new PutFileFromBufferByPid(parentPid, names.KeyFileName, encryptedFolderKey, localMember.ModificationTime, localMember.ModificationTime);

            return await _apiService.ExecuteWithAccessTokenAsync(method);
        }

        /// <summary>
        /// A non-null Pid means the directory was already created remotely on an earlier attempt.
        /// In that case its metadata is reused and a further sync pass is requested instead of
        /// creating the directory again.
        /// </summary>
        private async Task<ApiMember> CreateFolderOrFetchMetadata(string parentPid, LocalMember localMember, IDirName names)
        {
            if (FolderExistsRemotely(localMember))
            {
                TriggerResyncToFixPossibleKeyFileError();
                var getMetadataResponse = await _apiService.ExecuteWithAccessTokenAsync(new GetMetadata(localMember.Pid, ""));
                return _mapper.Map<ApiMember>(getMetadataResponse);
            }

            var response = await CreateDirectoryRemotely(parentPid, localMember.ModificationTime, names.DirectoryName);
            // The new Pid is stored right after creation. If the key or overflow upload later
            // fails, the next attempt then takes the existing-folder branch rather than creating a
            // second directory.
            PersistPid(localMember, response);

            return _mapper.Map<ApiMember>(response);
        }

        private void TriggerResyncToFixPossibleKeyFileError()
        {
            // This is to fix a very, very specific case,
            // where we have a crypt backup from an older version
            // then we will be in the process of creating the folder remotely before the rest of the backup has been updated,
            // we have to trigger resync so that the rest of the backup has a chance to resync
            _syncStateMachine.RunAgain();
        }

        private CloudMember CreateCloudMemberForFolder(ApiMember apiMember)
        {
            var folder = _mapper.Map<CloudMember>(apiMember);
            // The new folder's hashes are invalidated before any children are attached to it.
            _memberHashesInvalidator.InvalidateBeforeAddingChildren(folder);
            return folder;
        }

        private static bool FolderExistsRemotely(LocalMember localMember)
        {
            return localMember.Pid != null;
        }

        private IDirName GetNames(LocalMember localMember, ContentKey parentKey)
        {
            var names = _contentNameEncryptor.EncryptDirName(localMember.Name, parentKey);
            // The encrypted directory name is recorded on the local member; the returned names
            // also carry the key file name and any overflow name and data.
            localMember.EncryptedName = names.DirectoryName;
            return names;
        }

        private Task<GetDirInfoResponse> CreateDirectoryRemotely(string parentPid, DateTime mtime, string encryptedName)
        {
            // The local modification time is used for both timestamps of the new directory.
            var method = new CreateDirByPidAndPath(parentPid, encryptedName, mtime, mtime);
            return _apiService.ExecuteWithAccessTokenAsync(method);
        }

        private void PersistPid(LocalMember localMember, GetDirInfoResponse response)
        {
            localMember.Pid = response.Id;
            _syncDataStore.Update(localMember);
        }

        /// <summary>
        /// Each folder gets its own newly generated content key, encrypted with the parent key and
        /// the folder's plain name; the resulting bytes are the key file's content.
        /// </summary>
        private byte[] CreateFolderKey(LocalMember localMember, ContentKey parentKey)
        {
            var contentKey = _contentKeyGenerator.Generate();
            return _contentKeyEncryptor.Encrypt(contentKey, parentKey, localMember.Name);
        }

        private async Task<FileResponse> HandleOverflowData(LocalMember localMember, string parentPid, IDirName names)
        {
            // A null or empty overflow name means the encrypted name needed no overflow file, so
            // nothing is uploaded.
            if (string.IsNullOrEmpty(names.OverflowFileName))
            {
                return null;
            }

            var parametersToPersist = new PutFileFromBufferByPid(parentPid, names.OverflowFileName, names.OverflowData, localMember.ModificationTime, localMember.ModificationTime);
            return await _apiService.ExecuteWithAccessTokenAsync(parametersToPersist);
        }
    }
}
