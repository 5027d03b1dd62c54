/*
 * Decrypts content keys of local members, looking every member up in a changeset cache that the
 * caller passes in instead of in the sync data store. Each public call builds a new
 * FastContentKeyDecryptorService bound to that cache and forwards to the inherited recursive walk.
 * No cache is held between calls, so two calls may use different caches. The encryptors, the
 * member analyzer and the user key manager are shared with every service it creates.
 */
using Common.DB.Models;
using Core.Crypt;
using Crypt;
using Sync.SyncEngine;

namespace Sync.Crypt
{
    public class FastContentKeyDecryptor : IFastContentKeyDecryptor
    {
        private readonly IContainerKeyEncryptor _containerKeyEncryptor;
        private readonly IContentKeyEncryptor _contentKeyEncryptor;
        private readonly ICryptMemberAnalyzer _cryptMemberAnalyzer;
        private readonly IUserKeyManager _userKeyManager;


        public FastContentKeyDecryptor(
            IContainerKeyEncryptor containerKeyEncryptor,
            IContentKeyEncryptor contentKeyEncryptor,
            ICryptMemberAnalyzer cryptMemberAnalyzer,
            IUserKeyManager userKeyManager)
        {
            _containerKeyEncryptor = containerKeyEncryptor;
            _contentKeyEncryptor = contentKeyEncryptor;
            _cryptMemberAnalyzer = cryptMemberAnalyzer;
            _userKeyManager = userKeyManager;
        }

        public ContentKey DecryptParentKeyRecursively(IReadonlyLocalMember localMember,
            IFastChangesetCache fastChangesetCache)
        {
            return CreateFastContentKeyDecryptorService(fastChangesetCache)
                .DecryptParentKeyRecursively(localMember);
        }

        public ContentKey DecryptMemberKeyRecursively(IReadonlyLocalMember localMember,
            IFastChangesetCache fastChangesetCache)
        {
            return CreateFastContentKeyDecryptorService(fastChangesetCache)
                .DecryptMemberKeyRecursively(localMember);
        }

        /// <summary>
        /// A new service per call ties the recursive parent and key lookups to this cache. The
        /// constructor only stores references, so creating one does no decryption work.
        /// </summary>
        private FastContentKeyDecryptorService CreateFastContentKeyDecryptorService(
            IFastChangesetCache fastChangesetCache)
        {
            return new FastContentKeyDecryptorService(
                _containerKeyEncryptor,
                _userKeyManager,
                _contentKeyEncryptor,
                fastChangesetCache,
                _cryptMemberAnalyzer);
        }
    }
}
