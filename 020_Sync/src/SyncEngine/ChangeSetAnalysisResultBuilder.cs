/*
 * Builds a ChangeSetAnalysisResult by asking the changeset analyzer for the change list. The
 * analyzer compares the file system snapshot with the synced entries of the local sync data
 * snapshot, and the call is timed by the performance logger.
 */
using System.Threading;
using Core.Logging;
using Sync.Synchronization.SyncEngine;

namespace Sync.SyncEngine
{
    class ChangeSetAnalysisResultBuilder {
        
        private readonly IChangesetAnalyzer _changesetAnalyzer;
        private readonly IPerformanceLogger _performanceLogger;

        public ChangeSetAnalysisResultBuilder(IPerformanceLogger performanceLogger, IChangesetAnalyzer changesetAnalyzer)
        {
            _performanceLogger = performanceLogger;
            _changesetAnalyzer = changesetAnalyzer;
        }

        public ChangeSetAnalysisResult Build(CancellationToken token,
            LocalSyncDataSnapshot localSyncDataSnapshot,
            FileSystemSnapshot fileSystemSnapshot)
        {
            // StartMeasuring and StopMeasuring use the same key, which pairs them into one timed
            // span around the analyzer call.
            _performanceLogger.StartMeasuring("SyncPass0_ChangesetAnalyzer_GetChangesetList");
            // Only the SyncedEntries of the local snapshot are passed on; the token lets the
            // analyzer stop early.
            var changeSetEntries = _changesetAnalyzer.GetChangesetList(fileSystemSnapshot,
                localSyncDataSnapshot.SyncedEntries, token);
            _performanceLogger.StopMeasuring("SyncPass0_ChangesetAnalyzer_GetChangesetList");
            return new ChangeSetAnalysisResult(changeSetEntries);
        }
    }
}
