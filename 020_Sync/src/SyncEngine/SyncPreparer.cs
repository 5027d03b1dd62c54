/*
 * Drives the preparation phase before a sync run and reports whether the root has changed. Prepare
 * runs the local data preparation for the root path, then initializes the members-to-sync handler,
 * refreshes explorer windows and deletes subscriptions of deleted local members. It then prepares
 * all member hashes and marks member trees of unreadable or unwritable, non-excluded nodes.
 * IsRootChashOrMhashChanged compares the API root with the stored local and cloud roots.
 */
using System.Linq;
using System.Threading;
using Common.DB.Models;
using Common.Logging;
using Core.Logging;
using Core.Services;
using Core.Sync;
using Sync.Persistence;
using Sync.Services;

namespace Sync.SyncEngine
{
    public class SyncPreparer : ISyncPreparer
    {
        private readonly IExcludedPathChecker _excludedPathChecker;
        private readonly ILocalPathService _localPathService;
        private readonly ILogger _logger;
        private readonly IMemberHashUpdaterFacade _memberHashUpdaterFacade;
        private readonly IMembersToSyncHandlerInitializer _membersToSyncHandlerInitializer;
        private readonly IPerformanceLogger _performanceLogger;
        private readonly IShellItemService _shellItemService;
        private readonly ISubscriptionService _subscriptionService;
        private readonly ISyncDataPreparer _syncDataPreparer;
        private readonly ISyncDataStore _syncDataStore;
        private readonly IMemoryLogger _memoryLogger;

        public SyncPreparer(ISyncDataPreparer syncDataPreparer, ILogger logger,
            IShellItemService shellItemService, ISubscriptionService subscriptionService, ISyncDataStore syncDataStore,
            IMembersToSyncHandlerInitializer membersToSyncHandlerInitializer,
            IMemberHashUpdaterFacade memberHashUpdaterFacade, IPerformanceLogger performanceLogger,
            ILocalPathService localPathService, IExcludedPathChecker excludedPathChecker,
            IMemoryLogger memoryLogger)
        {
            _syncDataPreparer = syncDataPreparer;
            _logger = logger;
            _shellItemService = shellItemService;
            _subscriptionService = subscriptionService;
            _syncDataStore = syncDataStore;
            _membersToSyncHandlerInitializer = membersToSyncHandlerInitializer;
            _memberHashUpdaterFacade = memberHashUpdaterFacade;
            _performanceLogger = performanceLogger;
            _localPathService = localPathService;
            _excludedPathChecker = excludedPathChecker;
            _memoryLogger = memoryLogger;
        }

        public void Prepare(SyncRunRootData rootData, CancellationToken ct)
        {
            // Cancellation is checked between steps, not between handler initialization and the
            // explorer refresh, so once the data preparer returns both of those always run.
            ct.ThrowIfCancellationRequested();
            _syncDataPreparer.Run(rootData.LocalRootPath, ct);
            ct.ThrowIfCancellationRequested();

            _membersToSyncHandlerInitializer.InitializeMembersToSyncHandler();

            _shellItemService.RefreshExplorers();

            ct.ThrowIfCancellationRequested();
            _subscriptionService.DeleteSubscriptionsOfDeletedLocalMembers();

            _performanceLogger.StartMeasuring("SyncPass0_PrepareAllMemberHashes");
            _memberHashUpdaterFacade.PrepareAllMemberHashes(ct);
            _performanceLogger.StopMeasuring("SyncPass0_PrepareAllMemberHashes");

            // Marking runs after hash preparation and is followed by a cancellation check, so a
            // cancel during marking is noticed only once marking is done.
            MarkMemberTreeWherePermissionMightHaveChanged();
            ct.ThrowIfCancellationRequested();

            _memoryLogger.TakeSnapshot(MemoryMeasurePoint.PresyncPrepareSync);
        }

        public bool IsRootChashOrMhashChanged(ApiMember apiRoot)
        {
            var localRoot = _syncDataStore.GetLocalRoot();
            var cloudRoot = _syncDataStore.GetCloudRoot();

            // A pending permission check on the local root reports a change before any hash is
            // compared.
            if (localRoot.PermissionCheckRequired)
                return true;

            // Example: API Chash X, local X, cloud Y returns true. The log shows only the API and
            // local values, so a cloud-only mismatch logs two equal values.
            if (apiRoot.Chash != localRoot.Chash || apiRoot.Chash != cloudRoot.Chash)
            {
                _logger.Info(
                    "Chash changed in RootChashChanged. A / L => {0} / {1}",
                    apiRoot.Chash,
                    localRoot.Chash);
                return true;
            }

            // Mhash is compared only when all three Chash values agree.
            if (apiRoot.Mhash != localRoot.Mhash || apiRoot.Mhash != cloudRoot.Mhash)
            {
                _logger.Info("Mhash changed in RootMhashChanged. A / L => {0} / {1}",
                    apiRoot.Mhash,
                    localRoot.Mhash);

                return true;
            }

            return false;
        }

        private void MarkMemberTreeWherePermissionMightHaveChanged()
        {
            // Excluded nodes are filtered out before the ids are collected. The list may be empty
            // and is passed on anyway.
            var nodeIds = _syncDataStore.GetUnreadableAndUnwritableLocalNodes()
                .Where(IsNotExcluded)
                .Select(m => m.Id).ToList();
            _syncDataStore.MarkMemberTreeWherePermissionMightHaveChanged(nodeIds);
        }

        private bool IsNotExcluded(IReadonlyLocalMember node)
        {
            var nodePath = _localPathService.GetLocalPath(node);
            // The path is resolved per node through the local path service and given to the
            // checker together with the node.
            return !_excludedPathChecker.PathIsExcluded(node, nodePath);
        }
    }
}
