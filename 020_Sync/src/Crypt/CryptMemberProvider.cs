/*
 * Builds replacement local and cloud database records for encrypted members from API data,
 * together with the records for each member's key file and overflow file. Records are either
 * mapped fresh with AutoMapper and then given the Ids and bookkeeping values of the records they
 * replace, or, for R2L renames and moves, cloned from the existing record with only name, hash and
 * parent fields changed. Existing records are looked up in the sync data store: local ones by Id,
 * cloud ones by Pid or by parent Pid and name. Nothing is written back; callers receive the new
 * objects.
 */
using AutoMapper;
using Common.DB.Models;
using Common.Enumerations;
using Core.API;
using Core.Crypt;
using Core.Utils;
using Crypt;
using Sync.Persistence.DataTransferObjects;
using Sync.Services;
using System;
using System.Linq;
using System.Threading.Tasks;
using Sync.Persistence;

namespace Sync.Crypt
{
    public class CryptMemberProvider : ICryptMemberProvider
    {
        private readonly IContentEncryptor _contentEncryptor;
        private readonly ICryptMemberAnalyzer _cryptMemberAnalyzer;
        private readonly ICryptMetaDataProvider _cryptMetaDataProvider;
        private readonly IMapper _mapper;
        private readonly IMetadataApiNameProvider _metadataApiNameProvider;
        private readonly ISubscriptionService _subscriptionService;
        private readonly ISyncDataStore _syncDataStore;

        public CryptMemberProvider(ICryptMetaDataProvider cryptMetaDataProvider,
            ICryptMemberAnalyzer cryptMemberAnalyzer,
            IMapper mapper,
            ISubscriptionService subscriptionService,
            IContentEncryptor contentEncryptor,
            IMetadataApiNameProvider metadataApiNameProvider,
            ISyncDataStore syncDataStore)
        {
            _cryptMetaDataProvider = cryptMetaDataProvider;
            _cryptMemberAnalyzer = cryptMemberAnalyzer;
            _mapper = mapper;
            _subscriptionService = subscriptionService;
            _contentEncryptor = contentEncryptor;
            _metadataApiNameProvider = metadataApiNameProvider;
            _syncDataStore = syncDataStore;
        }

        /// <summary>
        /// Crypt defaults are applied before MapApiMemberValues, so EncryptedName captures the
        /// mapped Name, which is the encrypted API name, before Name is overwritten with the
        /// decrypted LocalName; swapping those calls would store the plain name in both fields. The
        /// Checked default is then replaced by the parent-derived type. A null localMember yields a
        /// record with no carried-over Id, KeyId, OverflowId or Luid.
        /// </summary>
        public LocalMember GetUpdatedLocalMember(LocalMember localMember, ApiMember apiMember, long? parentLocalMemberId)
        {
            var newLocalMember = _mapper.Map<LocalMember>(apiMember);

            ApplyDefaultValues(newLocalMember);
            MapApiMemberValues(newLocalMember, apiMember);

            newLocalMember.ParentId = parentLocalMemberId;
            newLocalMember.SubscriptionType = GetSubscriptionType(apiMember, parentLocalMemberId);

            ApplyValuesFromExistingLocalMember(localMember, newLocalMember);

            return newLocalMember;
        }

        /// <summary>
        /// Starts from a clone so Id, Luid, size, key and overflow links stay as they are; only the
        /// name pair, name hash, parent, subscription type and Mhash follow the API member.
        /// localMember must not be null.
        /// </summary>
        public LocalMember GetUpdatedLocalMemberForR2LRenameMove(LocalMember localMember, ApiMember apiMember, long? parentLocalMemberId)
        {
            var newLocalMember = (LocalMember)localMember.Clone();

            newLocalMember.Name = apiMember.LocalName;
            newLocalMember.EncryptedName = apiMember.Name;
            newLocalMember.Nhash = apiMember.Nhash;
            newLocalMember.ParentId = parentLocalMemberId;
            newLocalMember.SubscriptionType = GetSubscriptionType(apiMember, parentLocalMemberId);
            newLocalMember.Mhash = apiMember.Mhash;

            return newLocalMember;
        }

        /// <summary>
        /// All values come from the API member; the existing record only contributes its Id and its
        /// pending transfer and deletion flags, so those states carry over to the replacement. A
        /// null cloudMember gives the plain mapping.
        /// </summary>
        public CloudMember GetUpdatedCloudMember(CloudMember cloudMember, ApiMember apiMember)
        {
            var newCloudMember = _mapper.Map<CloudMember>(apiMember);

            if (cloudMember != null)
            {
                newCloudMember.Id = cloudMember.Id;
                newCloudMember.PendingTransferState = cloudMember.PendingTransferState;
                newCloudMember.DeletionPending = cloudMember.DeletionPending;
            }

            return newCloudMember;
        }

        /// <summary>
        /// Clone-based counterpart of GetUpdatedCloudMember for the R2L path: name, name hash,
        /// parent Pid and Mhash come from the API member, everything else from the clone.
        /// cloudMember must not be null.
        /// </summary>
        public CloudMember GetUpdatedCloudMemberForR2LRenameMove(CloudMember cloudMember, ApiMember apiMember)
        {
            var newCloudMember = (CloudMember)cloudMember.Clone();

            newCloudMember.Name = apiMember.Name;
            newCloudMember.Nhash = apiMember.Nhash;
            newCloudMember.ParentPid = apiMember.ParentPid;
            newCloudMember.Mhash = apiMember.Mhash;

            return newCloudMember;
        }

        /// <summary>
        /// Without key bytes on the API member this returns an empty KeyFileMetadata and makes no
        /// metadata request.
        /// </summary>
        public async Task<KeyFileMetadata> GetUpdatedKeyFile(long? localMemberKeyId, ApiMember apiMember)
        {
            if (apiMember.KeyFile == null)
            {
                return new KeyFileMetadata();
            }

            var keyMetadataResponse = await _cryptMetaDataProvider.GetKeyFileMetaData(apiMember);

            return GetUpdateKeyFileInternal(localMemberKeyId, apiMember, keyMetadataResponse);
        }

        /// <summary>
        /// For callers that already hold the key file's FileResponse, so no metadata is fetched.
        /// </summary>
        public KeyFileMetadata GetUpdatedKeyFile(long? localMemberKeyId, ApiMember apiMember, FileResponse newKeyFileResponse)
        {
            if (apiMember.KeyFile == null)
            {
                return new KeyFileMetadata();
            }

            return GetUpdateKeyFileInternal(localMemberKeyId, apiMember, newKeyFileResponse);
        }

        /// <summary>
        /// Reports the current overflow pair (local record by overflowId, cloud record by that
        /// record's Pid) and, only when the analyzer says the API member needs an overflow file, a
        /// new pair built from freshly fetched metadata; otherwise the New properties stay unset.
        /// Example: a null overflowId gives null current records and new records without existing
        /// Ids.
        /// </summary>
        public async Task<OverflowFileMetadata> GetUpdatedOverflowFile(long? overflowId, ApiMember apiMember)
        {
            var currentLocalOverflowFile = GetLocalMember(overflowId);
            var currentCloudOverflowFile = GetExistingCloudOverflowFile(currentLocalOverflowFile);

            var overflowFileMetadata = new OverflowFileMetadata
            {
                CurrentLocalOverflowFile = currentLocalOverflowFile,
                CurrentCloudOverflowFile = currentCloudOverflowFile
            };


            if (_cryptMemberAnalyzer.RequiresOverflow(apiMember))
            {
                var metaDataResponse = await _cryptMetaDataProvider.GetOverflowFileMetaData(apiMember);

                overflowFileMetadata.NewLocalOverflowFile = GetLocalOverflowFile(currentLocalOverflowFile, metaDataResponse, apiMember);
                overflowFileMetadata.NewCloudOverflowFile = GetCloudOverflowFile(currentCloudOverflowFile, metaDataResponse);
            }

            return overflowFileMetadata;
        }

        /// <summary>
        /// Variant for a moved member: the current cloud overflow record is found from the member's
        /// pre-move cloud record, and the new pair is built from a FileResponse the caller
        /// supplies.
        /// </summary>
        public OverflowFileMetadata GetUpdatedOverflowFile(long? overflowId, CloudMember oldCloudMember, ApiMember apiMemberAfterMove, FileResponse newOverflowFileResponse)
        {
            var currentLocalOverflowFile = GetLocalMember(overflowId);
            var currentCloudOverflowFile = GetOldCloudOverflowFile(oldCloudMember);

            var overflowFileMetadata = new OverflowFileMetadata
            {
                CurrentLocalOverflowFile = currentLocalOverflowFile,
                CurrentCloudOverflowFile = currentCloudOverflowFile
            };


            if (_cryptMemberAnalyzer.RequiresOverflow(apiMemberAfterMove))
            {
                overflowFileMetadata.NewLocalOverflowFile = GetLocalOverflowFile(currentLocalOverflowFile, newOverflowFileResponse, apiMemberAfterMove);
                overflowFileMetadata.NewCloudOverflowFile = GetCloudOverflowFile(currentCloudOverflowFile, newOverflowFileResponse);
            }

            return overflowFileMetadata;
        }

        public LocalMember GetLocalMember(long? localMemberId)
        {
            if (localMemberId == null)
            {
                return null;
            }

            return _syncDataStore.FindLocalById(localMemberId.Value);
        }

        /// <summary>
        /// Generic so both the provider's key metadata and a FileResponse can be used; the mapper
        /// needs maps from TMetadata to LocalMember and CloudMember.
        /// </summary>
        private KeyFileMetadata GetUpdateKeyFileInternal<TMetadata>(long? localMemberKeyId, ApiMember apiMember, TMetadata apiKeyFile)
        {
            var currentLocalKeyFile = GetLocalMember(localMemberKeyId);

            return new KeyFileMetadata
            {
                LocalKeyFile = GetUpdatedLocalKeyFile(apiKeyFile, currentLocalKeyFile, apiMember),
                CloudKeyFile = GetUpdatedCloudKeyFile(apiKeyFile, currentLocalKeyFile)
            };
        }

        /// <summary>
        /// The key file gets the same crypt defaults as a member, and its EncryptedBytes are the
        /// key bytes already on the API member. Keeping the existing Id makes the result replace
        /// the linked key record.
        /// </summary>
        private LocalMember GetUpdatedLocalKeyFile<TMetadata>(TMetadata apiKeyFile, LocalMember existingLocalKeyFile, ApiMember apiMember)
        {
            var newLocalKeyFile = _mapper.Map<LocalMember>(apiKeyFile);
            ApplyDefaultValues(newLocalKeyFile);
            newLocalKeyFile.EncryptedBytes = apiMember.KeyFile;
            if (existingLocalKeyFile != null)
            {
                newLocalKeyFile.Id = existingLocalKeyFile.Id;
            }
           
            return newLocalKeyFile;
        }

        /// <summary>
        /// The cloud key record is reached only through the local key record's Pid, so without a
        /// linked local key file the result carries no existing Id.
        /// </summary>
        private CloudMember GetUpdatedCloudKeyFile<TMetadata>(TMetadata apiKeyFile, LocalMember existingKeyFile)
        {
            var cloudKeyFile = _mapper.Map<CloudMember>(apiKeyFile);

            if (existingKeyFile == null)
            {
                return cloudKeyFile;
            }

            var currentCloudKeyFile = _syncDataStore.FindCloudByPid(existingKeyFile.Pid);
            if (currentCloudKeyFile != null)
            {
                cloudKeyFile.Id = currentCloudKeyFile.Id;
            }

            return cloudKeyFile;
        }

        /// <summary>
        /// For a file the overflow sits beside it, under its parent Pid; for a folder it sits
        /// inside, under the folder's own Pid. The match is by overflow name, and SingleOrDefault
        /// throws if two siblings share it. Returns null when the old member needed no overflow.
        /// </summary>
        private CloudMember GetOldCloudOverflowFile(CloudMember oldCloudMember)
        {
            if (!_cryptMemberAnalyzer.RequiresOverflow(oldCloudMember))
            {
                return null;
            }

            var parentPid = oldCloudMember.IsFile ? oldCloudMember.ParentPid : oldCloudMember.Pid;
            var overflowName = _metadataApiNameProvider.GetOverflowFileName(oldCloudMember);
            var siblings = _syncDataStore.GetCloudMembersByParentPid(parentPid);
            var oldOverFlow = siblings.SingleOrDefault(cm => cm.Name == overflowName);

            return _mapper.Map<CloudMember>(oldOverFlow);
        }

        private CloudMember GetExistingCloudOverflowFile(LocalMember existingLocalOverflowFile)
        {
            if (existingLocalOverflowFile == null)
            {
                return null;
            }

            return _syncDataStore.FindCloudByPid(existingLocalOverflowFile.Pid);
        }

        private LocalMember GetLocalOverflowFile<TMetadata>(LocalMember currentLocalOverflowFile, TMetadata overflowFile, ApiMember apiMember)
        {
            var newLocalOverflowFile = _mapper.Map<LocalMember>(overflowFile);
            ApplyDefaultValues(newLocalOverflowFile);
            newLocalOverflowFile.EncryptedBytes = apiMember.OverflowFile;
            if (currentLocalOverflowFile != null)
            {
                newLocalOverflowFile.Id = currentLocalOverflowFile.Id;
            }

            return newLocalOverflowFile;
        }

        private CloudMember GetCloudOverflowFile<TMetadata>(CloudMember currentCloudOverflowFile, TMetadata overflowFile)
        {
            var newCloudOverflowFile = _mapper.Map<CloudMember>(overflowFile);

            if (currentCloudOverflowFile != null)
            {
                newCloudOverflowFile.Id = currentCloudOverflowFile.Id;
            }

            return newCloudOverflowFile;
        }


        /// <summary>
        /// Shared by members, key files and overflow files; must run while Name still holds the
        /// mapped encrypted name, since EncryptedName is copied from it.
        /// </summary>
        private static void ApplyDefaultValues(LocalMember localMember)
        {
            localMember.IsCrypt = true;
            localMember.EncryptedName = localMember.Name;
            localMember.SubscriptionType = SubscriptionType.Checked;
        }

        private void MapApiMemberValues(LocalMember newLocalMember, ApiMember apiMember)
        {
            newLocalMember.Name = apiMember.LocalName;
            newLocalMember.Size = ToPlainByteSize(apiMember);
        }

        /// <summary>
        /// Folders report 0. A file's API size is that of its encrypted content, converted to the
        /// plain size by the content encryptor.
        /// </summary>
        private long ToPlainByteSize(ApiMember apiMember)
        {
            if (apiMember.IsFolder)
            {
                return 0;
            }

            return (long)_contentEncryptor.ToPlainByteSize((ulong)apiMember.Size);
        }

        /// <summary>
        /// parentLocalMemberId.Value throws InvalidOperationException when null, so both callers
        /// need a parent Id whose record is in the store.
        /// </summary>
        private SubscriptionType GetSubscriptionType(ApiMember apiMember, long? parentLocalMemberId)
        {
            var parent = _syncDataStore.FindLocalById(parentLocalMemberId.Value);

            return _subscriptionService.GetSubscriptionTypeByParent(apiMember.Pid, apiMember.IsFolder, parent.SubscriptionType);
        }

        /// <summary>
        /// Carries over what the mapping cannot know: database Id, key and overflow record Ids, and
        /// Luid.
        /// </summary>
        private static void ApplyValuesFromExistingLocalMember(LocalMember localMember, LocalMember newLocalMember)
        {
            if (localMember != null)
            {
                newLocalMember.Id = localMember.Id;
                newLocalMember.KeyId = localMember.KeyId;
                newLocalMember.OverflowId = localMember.OverflowId;
                newLocalMember.Luid = localMember.Luid;
            }
        }
    }
}
