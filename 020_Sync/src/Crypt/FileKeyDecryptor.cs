/*
 * Decrypts the content key of a local file from its stored encrypted key bytes and its parent's
 * recursively decrypted key.
 */
using Common.DB.Models;
using Core.Crypt;
using Crypt;
using Sync.Persistence;
using System;

namespace Sync.Crypt
{
    public class FileKeyDecryptor : IFileKeyDecryptor
    {
        private readonly IContentKeyDecryptorService _contentKeyDecryptorService;
        private readonly IContentKeyEncryptor _contentKeyEncryptor;
        private readonly ISyncDataStore _syncDataStore;

        public FileKeyDecryptor(
            IContentKeyDecryptorService contentKeyDecryptorService,
            IContentKeyEncryptor contentKeyEncryptor,
            ISyncDataStore syncDataStore)
        {
            _contentKeyDecryptorService = contentKeyDecryptorService;
            _contentKeyEncryptor = contentKeyEncryptor;
            _syncDataStore = syncDataStore;
        }

        /// <summary>
        /// Unlike the base walk, this never checks whether the member is a container. The key bytes
        /// are always decrypted against the parent key and the member's name.
        /// </summary>
        public ContentKey DecryptFileKey(LocalMember localMember)
        {
            // Without a key id there are no stored key bytes to look up, so the call fails early
            // with the member's name in the message.
            if (!localMember.KeyId.HasValue)
                throw new ArgumentException(localMember.Name + " does not have a key id");
            var key = _syncDataStore.FindLocalById(localMember.KeyId.Value).EncryptedBytes;
            var parentKey = _contentKeyDecryptorService.DecryptParentKeyRecursively(localMember);
            return _contentKeyEncryptor.Decrypt(key, parentKey, localMember.Name);
        }
    }
}
