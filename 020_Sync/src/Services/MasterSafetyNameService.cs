/*
 * Safety-name service whose collision check reads the persisted local children from the sync data
 * store.
 */
using System.Linq;
using Common.Logging;
using Core.Services;
using Sync.Persistence;

namespace Sync.Services
{
    public class MasterSafetyNameService : BaseSafetyNameService, IMasterSafetyNameService
    {
        private readonly ISyncDataStore _syncDataStore;

        public MasterSafetyNameService(ILogger logger, ISafeIoService safeIoService, ISyncDataStore syncDataStore) : base(logger, safeIoService)
        {
            _syncDataStore = syncDataStore;
        }

        protected override bool HasExistingLocalMember(string name, long parentId)
        {
            // string.Equals is ordinal and case-sensitive, so a child named "Doc" does not block
            // the name "doc".
            return _syncDataStore.GetLocalChildrenById(parentId).Any(lm => lm.Name.Equals(name));
        }
    }
}
