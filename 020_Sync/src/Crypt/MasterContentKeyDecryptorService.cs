/*
 * Decrypts content keys of local members through the base recursive walk, looking members up in
 * the sync data store.
 */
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
    public class MasterContentKeyDecryptorService : BaseContentKeyDecryptorService, IMasterContentKeyDecryptorService
    {
        private readonly ISyncDataStore _syncDataStore;

        public MasterContentKeyDecryptorService(IContainerKeyEncryptor containerKeyEncryptor,
            IUserKeyManager userKeyManager, IContentKeyEncryptor contentKeyEncryptor,
            ICryptMemberAnalyzer cryptMemberAnalyzer,
            ISyncDataStore syncDataStore) : base(containerKeyEncryptor, userKeyManager, contentKeyEncryptor,
            cryptMemberAnalyzer)
        {
            _syncDataStore = syncDataStore;
        }

        /// <summary>
        /// Checks membership first, so an unknown id returns null instead of being passed to
        /// FindLocalById. The base class calls this for parent ids and key ids alike.
        /// </summary>
        protected override IReadonlyLocalMember Find(long id)
        {
            if (_syncDataStore.ContainsByLocalId(id)) return _syncDataStore.FindLocalById(id);
            return null;
        }
    }
}
