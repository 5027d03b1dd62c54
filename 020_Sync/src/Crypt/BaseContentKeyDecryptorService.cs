using Core.Crypt;
using Core.Utils;
using Crypt;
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
    public abstract class BaseContentKeyDecryptorService : IBaseContentKeyDecryptorService
    {
        protected readonly IContainerKeyEncryptor ContainerKeyEncryptor;
        protected readonly IContentKeyEncryptor ContentKeyEncryptor;
        protected readonly ICryptMemberAnalyzer CryptMemberAnalyzer;
        protected readonly IUserKeyManager UserKeyManager;

        protected BaseContentKeyDecryptorService(
            IContainerKeyEncryptor containerKeyEncryptor,
            IUserKeyManager userKeyManager,
            IContentKeyEncryptor contentKeyEncryptor,
            ICryptMemberAnalyzer cryptMemberAnalyzer)
        {
            ContainerKeyEncryptor = containerKeyEncryptor;
            UserKeyManager = userKeyManager;
            ContentKeyEncryptor = contentKeyEncryptor;
            CryptMemberAnalyzer = cryptMemberAnalyzer;
        }

        /// <summary>
        /// Subclasses supply the lookup source for local members by local id, such as the data
        /// store or a changeset cache.
        /// </summary>
        protected abstract IReadonlyLocalMember Find(long id);

        /// <summary>
        ///     Gets the local metadata id from the parent key of the <paramref name="localMember" />
        ///     and decrypts ist recursively (if needed).
        /// </summary>
        public ContentKey DecryptParentKeyRecursively(IReadonlyLocalMember localMember)
        {
            var parent = Find(localMember.ParentId.Value);
            return DecryptMemberKeyRecursively(parent);
        }

        /// <summary>
        ///     If needed decrypts recursively the crypt key of the <paramref name="localMember" />
        /// </summary>
        public ContentKey DecryptMemberKeyRecursively(IReadonlyLocalMember localMember)
        {
            // Recursion stops at a container, whose key is unlocked with the user key instead of a
            // parent key.
            if (CryptMemberAnalyzer.IsContainer(localMember))
                return DecryptContainerKey(localMember);

            // Every other member needs its parent's key first, so one lookup walks up the tree to
            // the nearest container.
            var parentKey = DecryptParentKeyRecursively(localMember);
            // The plain local name is passed together with the key bytes to the content key
            // decryption.
            return ContentKeyEncryptor.Decrypt(KeyOf(localMember), parentKey, localMember.Name);
        }

        private ContentKey DecryptContainerKey(IReadonlyLocalMember localMember)
        {
            return DecryptContainerKey(KeyOf(localMember), localMember.EncryptedName);
        }

        protected ContentKey DecryptContainerKey(byte[] encryptedBytes, string apiName)
        {
            // Container keys are decrypted with the user key and the container's encrypted name.
            return ContainerKeyEncryptor.Decrypt(UserKeyManager.UserKey, encryptedBytes, apiName).Key;
        }

        private byte[] KeyOf(IReadonlyLocalMember localMember)
        {
            // The member's key is stored as a separate local member referenced by KeyId, which
            // must have a value.
            return Find(localMember.KeyId.Value).EncryptedBytes;
        }
    }
}
