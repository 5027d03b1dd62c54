using Core.Crypt;
using Core.Utils;
using Crypt;
using Sync.Persistence;
using System;
using Common.DB.Models;
using Common.DB.Models.BaseModels;
using static System.Environment;

namespace Sync.Crypt
{
    /// <summary>
    ///     This manager returns the already decrypted crypt keys of members in the
    ///     local tree by local metadata id (not the server side metadata id)
    /// </summary>
    public class ContentKeyDecryptorService : BaseContentKeyDecryptorService, IContentKeyDecryptorService
    {
        private readonly ISyncDataStore _syncDataStore;


        public ContentKeyDecryptorService(IContainerKeyEncryptor containerKeyEncryptor, IUserKeyManager userKeyManager,
            IContentKeyEncryptor contentKeyEncryptor, ICryptMemberAnalyzer cryptMemberAnalyzer,
            ISyncDataStore syncDataStore) : base(containerKeyEncryptor, userKeyManager, contentKeyEncryptor,
            cryptMemberAnalyzer)
        {
            _syncDataStore = syncDataStore;
        }

        /// <summary>
        ///     Gets the local metadata id from the parent key of the <paramref name="apiMember" />
        ///     and decrypts ist recursively (if needed).
        /// </summary>
        public ContentKey DecryptParentKeyRecursively(ApiMember apiMember)
        {
            var parent = _syncDataStore.FindLocalByPid(apiMember.ParentPid);
            return DecryptMemberKeyRecursively(parent);
        }

        /// <summary>
        ///     If needed decrypts recursively the crypt key of the <paramref name="apiMember" />
        /// </summary>
        public ContentKey DecryptMemberKeyRecursively(ApiMember apiMember)
        {
            if (CryptMemberAnalyzer.IsContainer(apiMember))
                return DecryptContainerKey(apiMember);

            // Parent resolution goes through the data store by ParentPid; above that, the
            // local-member recursion of the base class is used.
            var parentKey = DecryptParentKeyRecursively(apiMember);
            // The local name, not the server name, goes into the decryption, just as in the base
            // class.
            return ContentKeyEncryptor.Decrypt(apiMember.KeyFile, parentKey, apiMember.LocalName);
        }

        protected override IReadonlyLocalMember Find(long id)
        {
            return _syncDataStore.FindLocalById(id);
        }

        private ContentKey DecryptContainerKey(ApiMember apiMember)
        {
            // The container path uses the server name, in line with the EncryptedName used in the
            // base class.
            return DecryptContainerKey(apiMember.KeyFile, apiMember.Name);
        }
    }
}
