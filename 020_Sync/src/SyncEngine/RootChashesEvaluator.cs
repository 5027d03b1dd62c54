/*
 * Compares the Chash of the stored local root with the Chash of the API root fetched for the
 * current API sync root path, logging both.
 */
using Common.DB.Models;
using Common.Logging;
using Sync.Persistence;
using Sync.Services.SyncWorkerService;

namespace Sync.SyncEngine
{
    public class RootChashesEvaluator : IRootChashesEvaluator
    {
        private readonly ILogger _logger;
        private readonly ISyncDataStore _syncDataStore;
        private readonly ISyncWorkerService _syncWorkerService;

        public RootChashesEvaluator(
            ISyncDataStore syncDataStore,
            ISyncWorkerService syncWorkerService,
            ILogger logger)
        {
            _syncDataStore = syncDataStore;
            _syncWorkerService = syncWorkerService;
            _logger = logger;
        }

        public bool HasDifferentRootChashes()
        {
            var localRootMemberAfterRun = _syncDataStore.GetLocalRoot();
            // Blocks on the task's Result, so a failed fetch surfaces from this method as an
            // AggregateException.
            var apiRootMember = _syncWorkerService.GetApiRootMeta(_syncDataStore.CurrentApiSyncRootPath).Result;

            _logger.Info("SyncRestarter: " +
                $"Compare Chashes after sync run: " +
                $"LocalRoot Chash: {localRootMemberAfterRun?.Chash}, " +
                $"ApiRoot Chash: {apiRootMember?.Chash}");

            // A missing root on either side counts as different, so missing data returns true
            // rather than equal.
            return apiRootMember == null
                   || localRootMemberAfterRun == null
                   || localRootMemberAfterRun.Chash != apiRootMember.Chash;
        }
    }
}
