/*
 * Bases the safety-name check on the in-memory fast changeset cache instead of the database, by
 * overriding the base class's existing-member test.
 */
using Common.Infrastructure;
using Common.Logging;
using Core.Services;
using Sync.SyncEngine;

namespace Sync.Services
{
    [NoIocRegistrationRequired]
    public class FastSafetyNameService : BaseSafetyNameService
    {
        private readonly IFastChangesetCache _fastChangesetCache;

        public FastSafetyNameService(ILogger logger, ISafeIoService safeIoService, IFastChangesetCache fastChangesetCache) : base(logger, safeIoService)
        {
            _fastChangesetCache = fastChangesetCache;
        }

        /// <summary>
        /// A name counts as taken when the cache holds an entry with this exact parent id and name
        /// combination.
        /// </summary>
        protected override bool HasExistingLocalMember(string name, long parentId)
        {
            return _fastChangesetCache.ContainsByParentIdAndNameCombination(parentId, name);
        }
    }
}
