/*
 * Decides when the encryption metadata of an API member (its key file, its overflow file and its
 * decrypted local name) must be fetched, and attaches that metadata to the ApiMember. It comes
 * either from API downloads plus name decryption, or from bytes, name and path already held in the
 * sync data store. Containers get lenient handling in which a missing key or a failed decryption
 * falls back to the raw name, while other crypt members let errors propagate. Repairs of missing
 * metadata are handed to a sync metadata strategy chosen per member.
 */
using AutoMapper;
using Common.DB.Models;
using Common.DB.Models.BaseModels;
using Common.Extensions;
using Common.Logging;
using Core.API;
using Core.Crypt;
using Core.Extensions;
using Core.Services;
using Core.Utils;
using Sync.Persistence;
using Sync.Services;
using Sync.SyncTemplates;
using Sync.Synchronization.SyncEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Runtime.CompilerServices;
using System.Net;

namespace Sync.Crypt
{
    public class MetadataCollector : IMetadataCollector
    {
        private readonly IApiService _apiService;
        private readonly ICryptMemberAnalyzer _cryptMemberAnalyzer;
        private readonly ILocalPathService _localPathService;
        private readonly ILogger _logger;
        private readonly IMetadataApiNameProvider _metadataApiNameProvider;
        private readonly IMetadataApiPathProvider _metadataApiPathProvider;
        private readonly INameDecryptor _nameDecryptor;
        private readonly ISyncDataStore _syncDataStore;
        private readonly ISyncStrategyFactory _syncStrategyFactory;
        private readonly IUserKeyManager _userKeyManager;
        private readonly IWebExceptionAnalyzer _webExceptionAnalyzer;

        public MetadataCollector(IMetadataApiPathProvider metadataApiPathProvider,
            IApiService apiService,
            IMetadataApiNameProvider metadataApiNameProvider,
            IUserKeyManager userKeyManager,
            ICryptMemberAnalyzer cryptMemberAnalyzer,
            INameDecryptor nameDecryptor,
            ILocalPathService localPathService,
            ILogger logger,
            IWebExceptionAnalyzer webExceptionAnalyzer,
            ISyncDataStore syncDataStore,
            ISyncStrategyFactory syncStrategyFactory)
        {
            _metadataApiPathProvider = metadataApiPathProvider;
            _apiService = apiService;
            _metadataApiNameProvider = metadataApiNameProvider;
            _userKeyManager = userKeyManager;
            _cryptMemberAnalyzer = cryptMemberAnalyzer;
            _nameDecryptor = nameDecryptor;
            _localPathService = localPathService;
            _logger = logger;
            _webExceptionAnalyzer = webExceptionAnalyzer;
            _syncDataStore = syncDataStore;
            _syncStrategyFactory = syncStrategyFactory;
        }

        public bool ShouldAttachCryptMetadata(ApiMember apiMember)
        {
            return apiMember.IsCryptMember();
        }

        public bool ShouldDownloadMetadataThatHaveBeenCleanedUp(LocalMember localMember, ISyncSession syncSession)
        {
            // The key check runs before the rights check, so the rights check only reads a
            // non-null crypt member without KeyId; nothing is downloaded during a Pid rebuild.
            return !syncSession.PidRebuild &&
                   KeyFileIsMissingLocally(localMember) &&
                   HasSufficientRights(localMember);
        }

        /// <summary>
        /// Checks stop at the first true, and their order handles nulls: later checks read
        /// localMember and cloudMember fields only after the first and third checks returned false
        /// for them. The key-on-API check sets keyApiMember for the last check; for folders it is
        /// null, so the last check is false. Example: a file with unchanged hashes and parents,
        /// whose KeyId record has a Chash differing from the sibling key member's Chash, returns
        /// true only at the last check.
        /// </summary>
        public bool ShouldDownloadCryptMetaData(ApiMember apiMember,
            CloudMember cloudMember,
            LocalMember localMember,
            IDictionary<string, ApiMember> currentLevelApiMember)
        {
            if (!apiMember.IsCryptMember())
            {
                return false;
            }

            return NoLocalMemberWithAlreadyDownloadedDataExists(localMember) ||
                   LocalMemberIsMetadataOnly(localMember) ||
                   CreatedRemotely(cloudMember) ||
                   Renamed(apiMember, cloudMember, localMember) ||
                   FileOrDirContentChanged(apiMember, cloudMember, localMember) ||
                   Moved(apiMember, cloudMember, localMember) ||
                   KeyFileIsMissingLocally(localMember) ||
                   KeyFileMissingOnApiForFile(apiMember, currentLevelApiMember, out var keyApiMember) ||
                   ApiKeyFileDiffersFromLocalForFile(localMember.KeyId, keyApiMember);
        }

        /// <summary>
        /// For crypt folders and files the overflow file is downloaded first, so its bytes are on
        /// the API member when the name is decrypted, and the key file last. Failures here
        /// propagate to the caller.
        /// </summary>
        public async Task AttachCryptMetadataFromApi(ApiMember apiMember)
        {
            if (apiMember.IsContainer())
            {
                await AttachContainerMetadataFromApi(apiMember);
                return;
            }

            if (!apiMember.IsCryptFolder() && !apiMember.IsCryptFile())
            {
                throw new ArgumentException("This method should only be called with crypt members. ApiMember:" + Environment.NewLine + apiMember.ToFullString());
            }

            if (_cryptMemberAnalyzer.RequiresOverflow(apiMember))
            {
                await DownloadAndAttachOverflowFile(apiMember);
            }

            DecryptAndAttachLocalName(apiMember);
            await DownloadAndAttachKeyFile(apiMember);
        }

        /// <summary>
        /// caller is filled in by the compiler with the calling member's name and is used only in
        /// the warning.
        /// </summary>
        public async Task AttachMissingCryptMetadataFromApi(ApiMember apiMember, CloudMember cloudMember, LocalMember localMember, [CallerMemberName]string caller = null)
        {
            _logger.Warn("Need to download metadata for: " + apiMember.Name + " on " + caller);
            var syncMetadataStrategy = _syncStrategyFactory.GetSyncMetadataStrategy(apiMember);
            await syncMetadataStrategy.MergeMetadata(localMember, cloudMember, apiMember);
        }

        /// <summary>
        /// correspondingLocalMember must have a KeyId whose record exists, since the key bytes are
        /// read from it unconditionally; the overflow bytes may end up null.
        /// </summary>
        public void AttachCryptMetadataFromLocalMember(ApiMember apiMember, LocalMember correspondingLocalMember)
        {
            AttachKeyFileFromLocalMember(apiMember, correspondingLocalMember);
            AttachOverflowFileFromLocalMember(apiMember, correspondingLocalMember);

            apiMember.LocalName = correspondingLocalMember.Name;
            apiMember.LocalPath = _localPathService.GetLocalPath(correspondingLocalMember);
        }

        private static bool HasSufficientRights(IReadonlyBaseMember localMember)
        {
            return localMember.Writable && localMember.Readable;
        }

        /// <summary>
        /// No key member on the API gives false; no local KeyId or no stored record for it gives
        /// true; otherwise true exactly when the content hashes differ.
        /// </summary>
        private bool ApiKeyFileDiffersFromLocalForFile(long? keyId, ApiMember keyApiMember)
        {
            if (keyApiMember == null)
            {
                return false;
            }

            if (keyId == null)
            {
                return true;
            }

            var localKeyFile = _syncDataStore.FindLocalById(keyId.Value);
            if (localKeyFile == null)
            {
                return true;
            }

            return localKeyFile.Chash != keyApiMember.Chash;
        }

        /// <summary>
        /// For files the key file is searched by name among API members of the same level;
        /// FirstOrDefault on the dictionary yields a default pair with a null Value when nothing
        /// matches, which counts as missing.
        /// </summary>
        private bool KeyFileMissingOnApiForFile(ApiMember apiMember, IDictionary<string, ApiMember> currentLevelApiMember, out ApiMember keyApiMember)
        {
            if (apiMember.IsFolder)
            {
                keyApiMember = null;
                return false;
            }

            var keyFileName = _metadataApiNameProvider.GetKeyFileName(apiMember);
            keyApiMember = currentLevelApiMember
                .FirstOrDefault(sibling => sibling.Value.Name == keyFileName)
                .Value;

            return keyApiMember == null;
        }

        /// <summary>
        /// Null and non-crypt members count as not missing, so this only fires for crypt members
        /// lacking a KeyId.
        /// </summary>
        private static bool KeyFileIsMissingLocally(LocalMember localMember)
        {
            if (localMember == null || !localMember.IsCrypt)
            {
                return false;
            }

            return !localMember.KeyId.HasValue;
        }

        private static bool LocalMemberIsMetadataOnly(LocalMember localMember)
        {
            return string.IsNullOrEmpty(localMember.Luid);
        }

        /// <summary>
        /// The key download only fails this method on a lost connection. Without key bytes or a
        /// user key the encrypted API name becomes LocalName unchanged; otherwise decryption is
        /// tried with the same fallback.
        /// </summary>
        private async Task AttachContainerMetadataFromApi(ApiMember apiMember)
        {
            await SafeDownloadAndAttachKeyFile(apiMember);

            if (apiMember.KeyFile == null || !_userKeyManager.HasUserKey)
            {
                apiMember.LocalName = apiMember.Name;
            }
            else
            {
                SafeDecryptAndAttachLocalName(apiMember);
            }
        }

        private void SafeDecryptAndAttachLocalName(ApiMember apiMember)
        {
            try
            {
                DecryptAndAttachLocalName(apiMember);
            }
            catch (Exception e)
            {
                _logger.Warn("Unable to decrypt container name. Maybe userkey is missing or wrong.", e);
                apiMember.LocalName = apiMember.Name;
            }
        }

        /// <summary>
        /// Filters are tried in order: a 404 only warns, a lost connection is rethrown, and any
        /// other exception is logged and swallowed, leaving KeyFile as it was.
        /// </summary>
        private async Task SafeDownloadAndAttachKeyFile(ApiMember apiMember)
        {
            try
            {
                await DownloadAndAttachKeyFile(apiMember);
            }
            catch (WebException e) when (_webExceptionAnalyzer.IsNotFound404(e))
            {
                _logger.Warn($"Key for for member with pid '{apiMember.Pid}' could not be found.");
            }
            catch (WebException e) when (_webExceptionAnalyzer.IsInternetConnectionLost(e))
            {
                throw;
            }
            catch (Exception e)
            {
                _logger.Error($"Failed downloading the key for member with pid '{apiMember.Pid}'.", e);
            }
        }

        private void DecryptAndAttachLocalName(ApiMember apiMember)
        {
            apiMember.LocalName = _nameDecryptor.GetPlainName(apiMember);
        }

        private static bool NoLocalMemberWithAlreadyDownloadedDataExists(LocalMember localMember)
        {
            return localMember == null;
        }

        private static bool CreatedRemotely(CloudMember cloudMember)
        {
            return cloudMember == null;
        }

        /// <summary>
        /// True when the API name hash differs from the stored cloud one, or the local one does.
        /// </summary>
        private static bool Renamed(ApiMember apiMember, CloudMember cloudMember, LocalMember localMember)
        {
            return apiMember.Nhash != cloudMember.Nhash ||
                   localMember.Nhash != cloudMember.Nhash;
        }

        /// <summary>
        /// Compares API and cloud parents first; when equal, compares the local parent's Pid with
        /// the cloud parent Pid, which needs ParentId set and its record present.
        /// </summary>
        private bool Moved(ApiMember apiMember, CloudMember cloudMember, LocalMember localMember)
        {
            if (apiMember.ParentPid != cloudMember.ParentPid)
            {
                return true;
            }

            var localParent = _syncDataStore.FindLocalById(localMember.ParentId.Value);

            return localParent.Pid != cloudMember.ParentPid;
        }

        /// <summary>
        /// Same two-sided comparison as Renamed, applied to content hashes.
        /// </summary>
        private static bool FileOrDirContentChanged(ApiMember apiMember, CloudMember cloudMember, LocalMember localMember)
        {
            return apiMember.Chash != cloudMember.Chash ||
                   localMember.Chash != cloudMember.Chash;
        }

        private async Task DownloadAndAttachOverflowFile(ApiMember apiMember)
        {
            var overflowFileRequestPath = _metadataApiPathProvider.GetOverflowFilePath(apiMember);
            apiMember.OverflowFile = await _apiService.ExecuteWithAccessTokenAsync(new GetFileByPath(default, overflowFileRequestPath));
        }

        private async Task DownloadAndAttachKeyFile(ApiMember apiMember)
        {
            var keyFileRequestPath = _metadataApiPathProvider.GetKeyFilePath(apiMember);
            apiMember.KeyFile = await _apiService.ExecuteWithAccessTokenAsync(new GetFileByPath(default, keyFileRequestPath));
        }

        private void AttachKeyFileFromLocalMember(ApiMember apiMember, LocalMember correspondingLocalMember)
        {
            var keyFileLocalMember = _syncDataStore.FindLocalById(correspondingLocalMember.KeyId.Value);
            apiMember.KeyFile = keyFileLocalMember.EncryptedBytes;
        }

        /// <summary>
        /// Containers and members needing no overflow keep their previous OverflowFile value.
        /// </summary>
        private void AttachOverflowFileFromLocalMember(ApiMember apiMember, LocalMember correspondingLocalMember)
        {
            if (apiMember.IsContainer() || !_cryptMemberAnalyzer.RequiresOverflow(apiMember))
            {
                return;
            }

            var overflowFileName = _metadataApiNameProvider.GetOverflowFileName(apiMember);

            var overflowLocalMember = GetOverflowLocalMember(apiMember, correspondingLocalMember, overflowFileName);
            apiMember.OverflowFile = overflowLocalMember?.EncryptedBytes;
        }

        /// <summary>
        /// A folder's overflow file is looked up as its child, a file's as a sibling under its
        /// parent, which needs ParentId set.
        /// </summary>
        private IReadonlyLocalMember GetOverflowLocalMember(ApiMember apiMember, LocalMember correspondingLocalMember, string overflowFileName)
        {
            return apiMember.IsFolder ?
                _syncDataStore.GetByParentAndName(correspondingLocalMember, overflowFileName) :
                _syncDataStore.GetByParentIdAndName(correspondingLocalMember.ParentId.Value, overflowFileName);
        }
    }
}
