/*
 * Computes the local changeset for a start path by comparing a snapshot of stored sync data with a
 * fresh file-system snapshot. Build takes the stored-data snapshot first, then the file-system
 * snapshot (passing the downloads folder path from the store), and feeds both to the analysis
 * builder. It then hands the analysis and the last used local member id to the fast changeset
 * builder. Both the file-system snapshot and the analysis result are disposed when Build returns.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Common.Logging;
using Core.API;
using Core.Logging;
using Core.Models;
using Sync.InvalidLocalInfrastructureHandling;
using Sync.Persistence;
using Sync.Services;
using Sync.Synchronization.SyncEngine;

namespace Sync.SyncEngine
{
    public class LocalChangeset : ILocalChangeset
    {
        private readonly ChangeSetAnalysisResultBuilder _changeSetAnalysisResultBuilder;
        private readonly FastChangeSetBuilder _fastChangeSetBuilder;
        private readonly FileSystemSnapshotBuilder _fileSystemSnapshotBuilder;
        private readonly IPresyncInvalidLocalInfrastructureHandling _presyncInvalidLocalInfrastructureHandling;
        private readonly ISyncDataSnapshotBuilder _syncDataSnapshotBuilder;
        private readonly ISyncDataStore _syncDataStore;

        public LocalChangeset(ILogger logger, IFileSystemEnumerationService fileSystemEnumerationService,
            IChangesetAnalyzer changesetAnalyzer, IChangesetService changesetService, IPerformanceLogger performanceLogger,
            ISyncDataStore syncDataStore, ISyncDataSnapshotBuilder syncDataSnapshotBuilder,
            IRemoveRecreateCaseHandler removeRecreateCaseHandler, IPresyncInvalidLocalInfrastructureHandling presyncInvalidLocalInfrastructureHandling)
        {
            _syncDataStore = syncDataStore;
            _syncDataSnapshotBuilder = syncDataSnapshotBuilder;
            _presyncInvalidLocalInfrastructureHandling = presyncInvalidLocalInfrastructureHandling;
            // The three builders are created here rather than injected, and they reuse the
            // injected logger, performance logger and services.
            _fileSystemSnapshotBuilder =
                new FileSystemSnapshotBuilder(logger, performanceLogger, fileSystemEnumerationService);
            _changeSetAnalysisResultBuilder = new ChangeSetAnalysisResultBuilder(performanceLogger, changesetAnalyzer);
            _fastChangeSetBuilder = new FastChangeSetBuilder(changesetService, removeRecreateCaseHandler);
        }

        public IList<FileSystemEntry> Build(CancellationToken token, string startPath)
        {
            // Pass 0
            var localSyncDataSnapshot = _syncDataSnapshotBuilder.BuildLocalSyncDataSnapshot(token, startPath);
            using (var fileSystemSnapshot =
                   _fileSystemSnapshotBuilder.Build(startPath, _syncDataStore.SyncFolder.DownloadsFolderPath, token))
            using (var changeSetAnalysisResult =
                   _changeSetAnalysisResultBuilder.Build(token, localSyncDataSnapshot, fileSystemSnapshot))
            {
                // When there are no differences, a new empty list is returned, so callers never
                // get null.
                if (!changeSetAnalysisResult.Any())
                    return Enumerable.Empty<FileSystemEntry>().ToList();

                // HasFlag makes any entry whose flags include this value trigger the handling. It
                // runs at most once per build, however many entries carry the flag, and always
                // before the fast changeset is built.
                if (changeSetAnalysisResult.Any(x => x.ModificationType.HasFlag(ModificationType.UnsubscribeMissingBasefolder)))
                {
                    _presyncInvalidLocalInfrastructureHandling.Execute();
                }

                // The last used id is read right before the fast build, after the infrastructure
                // handling has run.
                var lastUsedLocalMemberId = _syncDataStore.GetLastUsedLocalMemberId();
                return _fastChangeSetBuilder.Build(token, lastUsedLocalMemberId, localSyncDataSnapshot,
                    changeSetAnalysisResult);
            }
        }
    }
}
