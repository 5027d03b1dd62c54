/*
 * Checks whether pids were rebuilt since the last sync for an api root pid, prepares data for a
 * plain or multifolder rebuild, and corrects a work item's pid asynchronously.
 */
using System.Threading.Tasks;
using Sync.Synchronization;

namespace Sync.Services;

public interface IPidRebuildService
{
    bool PidsWereRebuiltSinceLastSync(string apiRootPid);

    void PrepareDataForPidRebuild(string apiRootPid);

    void PrepareDataForMultifolderPidRebuild(string apiRootPid, string parentPid);

    Task CorrectPidIfNeeded(SyncPassWorkItem item);
}
