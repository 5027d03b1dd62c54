/*
 * Extends SyncRunner so that one sync run covers the multifolders as well as the main sync folder.
 * Run first synchronizes the sync data stores to the database, then ensures the multifolder
 * connections, then ensures the crypt ini file. After that it runs the base sync once for each
 * multifolder root and finally once for the main root.
 */
using System.Threading.Tasks;
using Common.IoC;
using Common.Logging;
using Core.Logging;
using Core.MultifolderInterfaces;
using Core.Services;
using Core.Sync;
using Crypt;
using Sync.MultifolderInterfaces;
using Sync.Crypt;
using Sync.MemberTraversal;
using Sync.Persistence;
using Sync.Services;
using Sync.Services.SyncWorkerService;
using Sync.SyncEngine;
using Sync.SyncLifetime;
using Sync.Synchronization.SyncEngine;
using System.Threading;
using Sync.WebSocket;
using Common.DB.Models;

namespace MultifolderFeature.Sync.Sync
{
    /// <summary>
    /// ISyncRunner is listed again, so interface calls reach the Run below. A call through a
    /// SyncRunner-typed reference still reaches the base Run.
    /// </summary>
    public class MultifolderSyncRunner : SyncRunner, ISyncRunner
    {
        private readonly IMultifolderFeatureSyncContext _multifolderFeatureSyncContext;
        private readonly ICryptIniFileInspector _iniFileInspector;

        public MultifolderSyncRunner(IMultifolderFeatureSyncContext multifolderFeatureSyncContext,
            ISyncEventManager syncEventManager,
            ISyncPass1Service syncPass1Service,
            ILogger logger,
            ISyncWorkerService syncWorkerService,
            IPidRebuildService pidRebuildService,
            IShellItemService shellItemService,
            IWebSocketClient webSocketClient,
            ISubscriptionService subscriptionService,
            ISyncPreparer syncPreparer,
            IContentEncryptor contentEncryptor,
            ISyncErrorsHelper syncErrorsHelper,
            ISyncPass2 syncPass2,
            IMemberHashUpdaterFacade memberHashUpdaterFacade,
            IPerformanceLogger performanceLogger,
            ISyncDataStore syncDataStore,
            ICacheCleaner cacheCleaner, 
            IApiMemberCollector apiMemberCollector, 
            ISyncLifetimeWatcher syncLifetimeWatcher,
            ICryptIniFileInspector iniFileInspector,
            IMemoryLogger memoryLogger) 
            : base(syncEventManager, syncPass1Service, logger, syncWorkerService, pidRebuildService, shellItemService, webSocketClient, subscriptionService, syncPreparer, contentEncryptor, syncErrorsHelper, syncPass2, memberHashUpdaterFacade, performanceLogger, syncDataStore, cacheCleaner, apiMemberCollector, syncLifetimeWatcher, memoryLogger)
        {
            _multifolderFeatureSyncContext = multifolderFeatureSyncContext;
            _iniFileInspector = iniFileInspector;
        }

        /// <summary>
        /// Because Run is declared new, it hides SyncRunner.Run instead of overriding it.
        /// </summary>
        public new virtual async Task Run(ISyncSession syncSession, bool userAclChanged, SyncRunRootData rootData, CancellationToken ct)
        {
            _multifolderFeatureSyncContext.SynchronizeSyncDataStoresToDb();
            // Connections are ensured before the multifolder root data is enumerated.
            await _multifolderFeatureSyncContext.EnsureMultifolderConnections(syncSession);
            _iniFileInspector.Ensure();

            foreach (var multifolderSyncRunRootData in _multifolderFeatureSyncContext.MultifolderSyncRunRootData())
            {
                // The multifolder runs are awaited one after another. An exception in one of them
                // skips the remaining multifolders and the main run.
                await base.Run(syncSession, userAclChanged, multifolderSyncRunRootData, ct);
            }

            // The main sync folder always runs last, with the caller's root data.
            await base.Run(syncSession, userAclChanged, rootData, ct);
        }
    }
}
