/*
 * Handles a pid rebuild asynchronously for one sync pass work item.
 */
using Sync.Synchronization;
namespace Sync.SyncTemplates;
public interface IHandlePidRebuildStrategy
{
    Task HandlePidRebuild(SyncPassWorkItem item);
}
