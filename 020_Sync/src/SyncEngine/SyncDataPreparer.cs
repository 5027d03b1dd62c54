/*
 * Runs the local pre-sync pass. It aligns the stored root LUID with the one read from the root
 * path and builds the local changeset. Only when that changeset is non-empty does it turn it into
 * insert, update and delete lists applied to the sync data store. Timings and memory snapshots are
 * taken around the changeset build and the store preparation, and any failure while preparing the
 * store is rewrapped as an ApiException marked BulkDbUpdateFailed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using AutoMapper;
using Common.Logging;
using Core.API;
using Core.DB;
using Core.Logging;
using Core.Models;
using Core.Services;
using Core.Sync;
using Core.Utils;
using Sync.MultifolderInterfaces;
using Sync.Persistence;

namespace Sync.SyncEngine
{
    public class SyncDataPreparer : ISyncDataPreparer
    {
        private readonly ILocalChangeset _localChangeset;
        private readonly ILogger _logger;
        private readonly ILuidFactory _luidFactory;
        private readonly IMultifolderFeatureSyncContext _multifolderFeatureSyncContext;
        private readonly IPerformanceLogger _performanceLogger;
        private readonly ISyncDataStore _syncDataStore;
        private readonly SyncPreparationDataBuilder _syncPreparationDataBuilder;
        private readonly IMemoryLogger _memoryLogger;

        public SyncDataPreparer(ILogger logger, IPerformanceLogger performanceLogger, ISyncDataStore syncDataStore,
            ILuidFactory luidFactory, IMapper mapper, IMultifolderFeatureSyncContext multifolderFeatureSyncContext,
            ILocalChangeset localChangeset, IMemoryLogger memoryLogger)
        {
            _logger = logger;
            _performanceLogger = performanceLogger;
            _syncDataStore = syncDataStore;
            _luidFactory = luidFactory;
            _multifolderFeatureSyncContext = multifolderFeatureSyncContext;
            _localChangeset = localChangeset;
            _memoryLogger = memoryLogger;
            _syncPreparationDataBuilder = new SyncPreparationDataBuilder(mapper);
        }

        public void Run(string rootPath, CancellationToken token)
        {
            // The root LUID is written to the store before the changeset build reads stored data.
            UpdateRootLuidIfChanged(rootPath);

            _logger.Info("SyncDataStore count before: {0}", _syncDataStore.Count());
            _performanceLogger.StartMeasuring("SyncPass0_BuildChangeSet");
            var fastChangesetList = _localChangeset.Build(token, rootPath);
            _memoryLogger.TakeSnapshot(MemoryMeasurePoint.PresyncChangeset);
            _performanceLogger.StopMeasuring("SyncPass0_BuildChangeSet");
            // The check comes after the measurement stops, so a build that returns normally still
            // records its timing even if cancellation was requested meanwhile.
            token.ThrowIfCancellationRequested();

            if (!fastChangesetList.Any())
            {
                _logger.Info("No local changes");
                return;
            }

            _performanceLogger.StartMeasuring("SyncPass0_PrepareSyncDataStore");
            PrepareSyncDataStore(fastChangesetList);
            _performanceLogger.StopMeasuring("SyncPass0_PrepareSyncDataStore");
            _logger.Info($"SyncDataStore count after: {_syncDataStore.Count()}");
        }

        private void UpdateRootLuidIfChanged(string rootPath)
        {
            var currentRootLuid = _luidFactory.GetLuidByPath(rootPath);

            // GetLocalRoot is dereferenced without a check, so a stored local root must already
            // exist.
            var storedRootLuid = _syncDataStore.GetLocalRoot().Luid;
            if (currentRootLuid != storedRootLuid)
            {
                _logger.Info("Root Folder LUID changed");
                _syncDataStore.UpdateLocalRootLuid(currentRootLuid);
            }
        }

        private void PrepareSyncDataStore(IEnumerable<FileSystemEntry> fastChangesetList)
        {
            _logger.Info("Start PrepareSyncDataStore");

            try
            {
                var syncPreparationData = _syncPreparationDataBuilder.Build(fastChangesetList);

                _memoryLogger.TakeSnapshot(MemoryMeasurePoint.PresyncPreparationData);
                // Order: multifolder move correction on the prepared data, then inserts and
                // updates, then deletions.
                _multifolderFeatureSyncContext.CorrectMoveBetweenStores(syncPreparationData);
                _syncDataStore.PrepareInsertAndUpdateForSync(syncPreparationData);
                _syncDataStore.PrepareDeletionForSync(syncPreparationData.LocalMembersToDelete);
            }
            catch (Exception e)
            {
                // Every exception from building or writing is passed to the ApiException
                // constructor and marked BulkDbUpdateFailed. The finish log line is then skipped.
                throw new ApiException(e) { ApiError = ApiErrorState.BulkDbUpdateFailed };
            }
            _logger.Info("Finish PrepareSyncDataStore");
        }
    }
}
