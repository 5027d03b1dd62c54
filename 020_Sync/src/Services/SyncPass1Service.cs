/*
 * Runs the first sync pass as a depth-first walk of the cloud tree from a given root. The root
 * item is initialized, recorded in the API member collector and marked syncable. PassChildItems
 * then gets one task per child from the item initializer and awaits the tasks in order. Each child
 * is prepared and then either finalized directly or recursed into, depending on the worker
 * service. Child results flow back into the parent's finalization, where a SkipDeleteMemberLocally
 * child also keeps the parent from being deleted locally. The four helper objects are built once
 * in the constructor and reused for every pass.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Common.DB.Models;
using Common.Enumerations;
using Common.Logging;
using Core.Logging;
using MultifolderFeature.Common;
using Sync.MultifolderInterfaces;
using Sync.Persistence;
using Sync.Services.SyncWorkerService;
using Sync.Synchronization;
using Sync.Synchronization.SyncEngine;
using Sync.SyncEngine;

namespace Sync.Services
{
    public class SyncPass1Service : ISyncPass1Service
    {
        private readonly IApiMemberCollector _apiMemberCollector;
        private readonly ILogger _logger;
        private readonly SyncPass1Finalizer _syncPass1Finalizer;
        private readonly SyncPass1ItemInitializer _syncPass1ItemInitializer;
        private readonly SyncPass1MemberUpdater _syncPass1MemberUpdater;
        private readonly SyncPass1Preparer _syncPass1Preparer;
        private readonly ISyncWorkerService _syncWorkerService;
        private readonly IMemoryLogger _memoryLogger;

        /// <summary>
        /// Most injected services are only handed to the helpers built here; the service itself
        /// keeps just the logger, worker service, collector and memory logger.
        /// </summary>
        public SyncPass1Service(
            ILogger logger,
            ISyncDataStore syncDataStore,
            ISyncableStateChangeService syncableStateChangeService,
            ISyncWorkerService syncWorkerService,
            ISyncMemberFinalizationService syncMemberFinalizationService,
            IMemberStatusService memberStatusService,
            ISyncStep1Service syncStep1Service,
            Core.Services.IHashSyncService hashSyncService,
            IWorkItemInitializer workItemInitializer,
            IPidRebuildService pidRebuildService,
            IMetadataHandler metadataHandler,
            IMtimeService mtimeService,
            ISyncErrorController syncErrorController,
            Core.Services.IShellItemService shellItemService,
            IApiMemberCollector apiMemberCollector,
            IMultifolderFeatureSyncContext multifolderFeatureSyncContext,
            IMemoryLogger memoryLogger)
        {
            _logger = logger;
            _syncWorkerService = syncWorkerService;
            _apiMemberCollector = apiMemberCollector;
            _memoryLogger = memoryLogger;

            _syncPass1Preparer = new SyncPass1Preparer(syncDataStore, _logger, memberStatusService,
                metadataHandler, pidRebuildService, syncableStateChangeService, syncStep1Service, _syncWorkerService,
                apiMemberCollector, multifolderFeatureSyncContext);

            _syncPass1MemberUpdater = new SyncPass1MemberUpdater(syncDataStore, hashSyncService, shellItemService);
            _syncPass1Finalizer = new SyncPass1Finalizer(mtimeService, syncErrorController, syncMemberFinalizationService,
                syncStep1Service, _syncWorkerService, syncDataStore);
            _syncPass1ItemInitializer = new SyncPass1ItemInitializer(syncDataStore, memberStatusService,
                _syncWorkerService, workItemInitializer, multifolderFeatureSyncContext);
        }

        public async Task DoPass(CancellationToken ct, ISyncSession syncSession, ApiMember apiRoot)
        {
            var root = await InitializeRootItem(ct, apiRoot, syncSession);

            // The root is always passed with shouldSyncMember true, whereas each child uses the
            // value its preparation returns.
            await PassChildItems(root, syncSession, ct, shouldSyncMember: true);
        }

        private async Task<SyncPassWorkItem> InitializeRootItem(CancellationToken ct, ApiMember apiRoot,
            ISyncSession syncSession)
        {
            var rootPassWorkItem = await _syncPass1ItemInitializer.InitializeRootItem(apiRoot, ct, syncSession);

            _apiMemberCollector.AddOrReplace(apiRoot);
            _syncPass1Preparer.SetToSyncable(rootPassWorkItem);
            return rootPassWorkItem;
        }

        private async Task<OperationExecutionResult> PassChildItems(SyncPassWorkItem item, ISyncSession syncSession,
            CancellationToken cancellationToken, bool shouldSyncMember)
        {
            // Runs before any child is enumerated, so the cloud member is updated for every item
            // that reaches this method, even one whose children later fail.
            _syncPass1MemberUpdater.UpdateCloudMemberIfPossible(item);

            var childResults = new List<OperationExecutionResult>();

            try
            {
                // All child tasks are obtained up front but awaited one at a time below, so
                // children are handled one after another in the order returned.
                var tasks = await _syncPass1ItemInitializer.InitializeChildItemTasks(item, syncSession);

                foreach (var task in tasks)
                {
                    // For cancellation of sync in general or when the member was removed on cloud
                    cancellationToken.ThrowIfCancellationRequested();

                    var nextItem = await task;
                    // DoPassForNonRootMember may call PassChildItems again, so each child's whole
                    // subtree finishes before the next sibling starts.
                    var childResult = await DoPassForNonRootMember(nextItem, syncSession, cancellationToken);

                    SetSkipDeleteMemberLocallyIfNecessary(item, childResult);

                    childResults.Add(childResult);
                }

                // Set only after every child is processed; a cancellation or a vanished directory
                // leaves before this line, so the flag stays unset.
                item.ApiMember.FetchedChildrenInSyncPass1 = true;

                _memoryLogger.TakeSnapshot(MemoryMeasurePoint.SyncPass1PassChildItems);

                return await _syncPass1Finalizer.FinalizeSyncPass(item, childResults, shouldSyncMember,
                    cancellationToken);
            }
            catch (RemoteDirectoryVanishedException)
            {
                // A vanished remote directory ends this item with Failed and no finalization. In a
                // nested call the parent records Failed as this child's result and goes on with
                // the siblings. Other exceptions, including cancellation, propagate.
                _logger.Warn(
                    item.ApiMember.Name + " was removed in the meantime. Pid: " + item.ApiMember.Pid);

                return OperationExecutionResult.Failed;
            }
        }

        private async Task<OperationExecutionResult> DoPassForNonRootMember(SyncPassWorkItem item,
            ISyncSession syncSession, CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();

            // The preparer's answer decides shouldSyncMember for this child and is used whether
            // the child is finalized directly or recursed into.
            var shouldSyncMember = await _syncPass1Preparer.PrepareDoSyncPass1(item, syncSession, cancellationToken);

            if (DoNotCheckNextLowerHierarchy(item))
            {
                // When the worker service says not to descend, the item is finalized through the
                // overload that takes no child results.
                return await _syncPass1Finalizer.FinalizeSyncPass(item, shouldSyncMember, cancellationToken);
            }

            return await PassChildItems(item, syncSession, cancellationToken, shouldSyncMember);
        }

        private bool DoNotCheckNextLowerHierarchy(SyncPassWorkItem item)
        {
            return !_syncWorkerService.CheckNextLowerHierarchy(item.ApiMember, item.CloudMember, item.LocalMember,
                item.SyncOperationResult);
        }

        private static void SetSkipDeleteMemberLocallyIfNecessary(SyncPassWorkItem item,
            OperationExecutionResult childResult)
        {
            // For example, one child returning SkipDeleteMemberLocally clears the parent's
            // DeleteMemberLocallyAfterRecursion and sets its result to that value. Later children
            // with other results do not restore either one.
            if (childResult == OperationExecutionResult.SkipDeleteMemberLocally)
            {
                item.DeleteMemberLocallyAfterRecursion = false;
                item.SyncOperationResult.OperationExecutionResult =
                    OperationExecutionResult.SkipDeleteMemberLocally;
            }
        }
    }
}
