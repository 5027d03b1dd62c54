/*
 * Supplies the member lookup used by the base key decryptor's recursive walk. It reads members
 * from a changeset cache, so parent members and key members are resolved from the cache given at
 * construction.
 */
using Core.Crypt;
using Core.Utils;
using Crypt;
using Sync.SyncEngine;
using System;
using Common.DB.Models;
using Common.DB.Models.BaseModels;
using Common.Infrastructure;
using static System.Environment;

namespace Sync.Crypt
{
    [NoIocRegistrationRequired]
    public class FastContentKeyDecryptorService : BaseContentKeyDecryptorService
    {
        private readonly IFastChangesetCache _fastChangesetCache;

        public FastContentKeyDecryptorService(
            IContainerKeyEncryptor containerKeyEncryptor,
            IUserKeyManager userKeyManager,
            IContentKeyEncryptor contentKeyEncryptor,
            IFastChangesetCache fastChangesetCache,
            ICryptMemberAnalyzer cryptMemberAnalyzer)
            : base(containerKeyEncryptor, userKeyManager, contentKeyEncryptor, cryptMemberAnalyzer)
        {
            _fastChangesetCache = fastChangesetCache;
        }

        /// <summary>
        /// The base class calls this for both the parent id and the key id of each member on the
        /// path up to the container.
        /// </summary>
        protected override IReadonlyLocalMember Find(long id)
        {
            return _fastChangesetCache.FindById(id);
        }
    }
}
