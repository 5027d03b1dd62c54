/*
 * Decrypts the content key of a folder in the tree from the parent's plain key. Members that are
 * not crypt members get null. A crypt member's encrypted key bytes come from the member itself for
 * API members, or from the sync process by key id for local members. Containers are decrypted with
 * the user key and the API name; other crypt folders use the parent key and the local name. Every
 * failure, including unsupported member types, is logged and turned into null, so null covers all
 * "no key" cases.
 */
using System;
using App.Core.IPC;
using Common.DB.Models;
using Common.DB.Models.BaseModels;
using Common.Logging;
using Core.Crypt;
using Crypt;
using IReadonlyBaseMember = Common.DB.Models.BaseModels.IReadonlyBaseMember;

namespace App.Core.Crypt.TreeView
{
    public class TreeContentKeyDecryptor : ITreeContentKeyDecryptor
    {
        private readonly ILogger _logger;
        private readonly IContentKeyEncryptor _contentKeyEncryptor;
        private readonly IContainerKeyEncryptor _containerKeyEncryptor;
        private readonly IUserKeyManager _userKeyManager;
        private readonly ICryptMemberAnalyzer _cryptMemberAnalyzer;
        private readonly IAppToSyncCommunicator _appToSyncCommunicator;

        public TreeContentKeyDecryptor(ILogger logger, IContentKeyEncryptor contentKeyEncryptor,
            IContainerKeyEncryptor containerKeyEncryptor, IUserKeyManager userKeyManager,
            ICryptMemberAnalyzer cryptMemberAnalyzer, IAppToSyncCommunicator appToSyncCommunicator)
        {
            _logger = logger;
            _contentKeyEncryptor = contentKeyEncryptor;
            _containerKeyEncryptor = containerKeyEncryptor;
            _userKeyManager = userKeyManager;
            _cryptMemberAnalyzer = cryptMemberAnalyzer;
            _appToSyncCommunicator = appToSyncCommunicator;
        }

        public ContentKey Decrypt(IReadonlyBaseMember folder, ContentKey plainParentKey)
        {
            try
            {
                // plainParentKey matters only for crypt folders that are not containers.
                return _cryptMemberAnalyzer.IsCryptMember(folder) ? DecryptInternal(folder, plainParentKey) : null;
            }
            catch (Exception e)
            {
                _logger.Error($"Failed to decrypt '{folder.Name}'", e);
                return null;
            }
        }

        private ContentKey DecryptInternal(IReadonlyBaseMember folder, ContentKey plainParentKey)
        {
            var keyBytes = GetKeyBytesFrom(folder);
            if (keyBytes == null)
            {
                _logger.Warn($"No key found for decryption of folder with pid '{folder.Pid}'.");
                return null;
            }

            // Key bytes are fetched before this split, so missing bytes return null for containers
            // and folders alike.
            if (!_cryptMemberAnalyzer.IsContainer(folder))
                return DecryptCryptFolder(folder, plainParentKey, keyBytes);

            return DecryptContainer(folder, keyBytes);
        }

        private ContentKey DecryptContainer(IReadonlyBaseMember folder, byte[] keyBytes)
        {
            // Without a user key, a container can't be opened; this returns null instead of
            // attempting decryption.
            if (!_userKeyManager.HasUserKey)
            {
                _logger.Warn($"No user key usable for decryption of container with pid '{folder.Pid}'.");
                return null;
            }

            var containerNameForDecryption = _cryptMemberAnalyzer.GetApiNameFrom(folder);
            // Only the Key of the container decryption result is returned.
            return _containerKeyEncryptor.Decrypt(_userKeyManager.UserKey, keyBytes, containerNameForDecryption).Key;
        }

        private ContentKey DecryptCryptFolder(IReadonlyBaseMember folder, ContentKey plainParentKey, byte[] keyBytes)
        {
            var folderNameForDecryption = _cryptMemberAnalyzer.GetLocalNameFrom(folder);
            return _contentKeyEncryptor.Decrypt(keyBytes, plainParentKey, folderNameForDecryption);
        }

        private byte[] GetKeyBytesFrom(IReadonlyBaseMember member)
        {
            switch (member)
            {
                case ApiMember apiMember:
                    return apiMember.KeyFile;
                case LocalMember localMember:
                    // A local member without a KeyId yields null bytes, which DecryptInternal logs
                    // as "no key found".
                    return localMember.KeyId.HasValue ? _appToSyncCommunicator.GetEncryptedBytesFor(localMember.KeyId.Value) : null;
                default:
                    // Thrown for other member types and caught in Decrypt, which logs it and
                    // returns null.
                    throw new NotSupportedException($"Only usable with {nameof(LocalMember)} and {nameof(ApiMember)}, but was {member.GetType().FullName}");
            }
        }
    }
}
