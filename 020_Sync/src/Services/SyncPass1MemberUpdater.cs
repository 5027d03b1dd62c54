/*
 * Refreshes a work item's stored cloud record from its API member. It copies the size, recomputes
 * Mhash, clears Chash, marks the item modified, refreshes overlay icons and persists the record,
 * but only when a cloud record exists.
 */
using Common.DB.Models;
using Core.Services;
using Sync.Persistence;
using Sync.Services.SyncWorkerService;
using Sync.Synchronization;

namespace Sync.Services;

internal class SyncPass1MemberUpdater
{
    private readonly IHashSyncService _hashSyncService;
    private readonly IShellItemService _shellItemService;
    private readonly ISyncDataStore _syncDataStore;

    public SyncPass1MemberUpdater(ISyncDataStore syncDataStore, IHashSyncService hashSyncService,
        IShellItemService shellItemService)
    {
        _syncDataStore = syncDataStore;
        _hashSyncService = hashSyncService;
        _shellItemService = shellItemService;
    }

    public void UpdateCloudMemberIfPossible(SyncPassWorkItem item)
    {
        // Perform this only if there is a CloudMember, because there is
        // nothing to compare with when the member does not exist on cloud side
        if (item.CloudMember is not null)
        {
            UpdateCloudMember(item);
        }
    }

    private void UpdateCloudMember(SyncPassWorkItem item)
    {
        // Size is assigned before GetMhash runs, so the hash service receives the member with its
        // new size. The record is saved last, so all changes are stored in one update.
        item.CloudMember.Size = item.ApiMember.Size;
        item.CloudMember.Mhash = _hashSyncService.GetMhash(item.CloudMember);
        item.CloudMember.Chash = null;
        item.SyncOperationResult.IsMemberModified = true;
        _shellItemService.RefreshOverlayIconsByApiMember(item.ApiMember);
        _syncDataStore.Update(item.CloudMember);
    }
}
