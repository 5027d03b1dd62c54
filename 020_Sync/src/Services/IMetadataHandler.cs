/*
 * ShouldSyncOnlyMetadata decides from a work item and two flags whether only metadata is synced.
 * SyncOnlyMetadata performs that asynchronously. CleanupMetadataIfExist clears metadata for an
 * item.
 */
using System.Threading.Tasks;

namespace Sync.Services;

public interface IMetadataHandler
{
    bool ShouldSyncOnlyMetadata(Synchronization.SyncPassWorkItem item, bool isUncheckedMember, bool isDeletionPending);

    Task SyncOnlyMetadata(
        Synchronization.SyncPassWorkItem item,
        bool isUncheckedMember);

    void CleanupMetadataIfExist(Synchronization.SyncPassWorkItem item);
}
