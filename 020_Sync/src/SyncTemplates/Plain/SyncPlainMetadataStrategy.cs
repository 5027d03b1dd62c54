/*
 * Writes a remote member's metadata into the sync store for plain members. The helper turns the
 * ApiMember into a transfer object, and the store persists it through a call chosen by whether the
 * member is a folder. After an update or a rename/move, the work item's LocalMember and
 * CloudMember are reloaded from the store by the ApiMember's Pid, so later steps work on the
 * stored rows rather than on the objects passed in. Each method runs synchronously and returns an
 * already completed task.
 */
using System.Threading.Tasks;
using Common.DB.Models;
using Common.Logging;
using Sync.Persistence;
using Sync.Persistence.DataTransferObjects;
using Sync.Synchronization;

namespace Sync.SyncTemplates.Plain;

public class SyncPlainMetadataStrategy : ISyncMetadataStrategy
{
    readonly ILogger _logger;
    readonly ISyncDataStore _syncDataStore;
    readonly ISyncPlainMetadataStrategyHelper _syncPlainMetadataStrategyHelper;

    public SyncPlainMetadataStrategy(
        ISyncPlainMetadataStrategyHelper syncPlainMetadataStrategyHelper,
        ISyncDataStore syncDataStore,
        ILogger logger
    )
    {
        _syncPlainMetadataStrategyHelper = syncPlainMetadataStrategyHelper;
        _syncDataStore = syncDataStore;
        _logger = logger;
    }

    public Task SyncMetadata(SyncPassWorkItem item)
    {
        // ParentLocalMemberId is nullable; .Value throws InvalidOperationException when it has no
        // value, so the work item must already carry a parent id.
        var metadataForUpdate = _syncPlainMetadataStrategyHelper.CollectMetadataForUpdate(
            item.LocalMember, item.CloudMember, item.ApiMember, item.ParentLocalMemberId.Value);

        _syncDataStore.PersistPlainMetadata(metadataForUpdate);

        // The store may have created or replaced rows, so the in-memory members are refreshed
        // before the work item moves on.
        UpdateWorkItemFromDataStore(item);

        // No awaited work happens here; Task.FromResult(0) only satisfies the async interface.
        return Task.FromResult(0);
    }

    public Task MergeMetadata(LocalMember existingLocalMember, CloudMember existingCloudMember, ApiMember apiMember)
    {
        var metadataForMerge =
            _syncPlainMetadataStrategyHelper.CollectMetadataForMerge(existingLocalMember, apiMember,
                existingLocalMember.ParentId.Value);

        // The folder flag of the existing local row, not the ApiMember's, picks the merge call.
        if (existingLocalMember.IsFolder)
        {
            _syncDataStore.MergePlainFolderMetadata(metadataForMerge);
        }
        else
        {
            _syncDataStore.MergePlainFileMetadata(metadataForMerge);
        }

        return Task.FromResult(0);
    }

    public Task SyncMetadataForR2LCreate(LocalMember existingLocalMember, CloudMember existingCloudMember,
        ApiMember apiMember, long parentLocalId)
    {
        var createData = _syncPlainMetadataStrategyHelper.CollectMetadataForR2LCreate(apiMember, parentLocalId);

        if (apiMember.IsFolder)
        {
            _syncDataStore.R2LCreatePlainFolder(createData);
        }
        else
        {
            _syncDataStore.R2LCreatePlainFile(createData);
        }

        return Task.FromResult(0);
    }

    public Task SyncMetadataForR2LRenameMove(SyncPassWorkItem item, long newParentLocalId)
    {
        var metadataForR2LMove = _syncPlainMetadataStrategyHelper.CollectMetadataForR2LMove(
            item.LocalMember, item.CloudMember, item.ApiMember, newParentLocalId);

        if (item.LocalMember.IsFolder)
        {
            _syncDataStore.R2LRenameMovePlainFolder(metadataForR2LMove);
        }
        else
        {
            _syncDataStore.R2LRenameMovePlainFile(metadataForR2LMove);
        }

        UpdateWorkItemFromDataStore(item);
        return Task.FromResult(0);
    }

    /// <summary>
    /// Plain members keep their old metadata, so there is nothing to clean up here.
    /// </summary>
    public void CleanupMetadataIfExists(LocalMember localMember)
    {
        // Nothing to do here, leave old metadata as it is
    }

    /// <summary>
    /// Both lookups use the remote Pid, so a row that the store stored under that Pid is found even
    /// if its local id changed.
    /// </summary>
    void UpdateWorkItemFromDataStore(SyncPassWorkItem item)
    {
        item.LocalMember = _syncDataStore.FindLocalByPid(item.ApiMember.Pid);

        // Only a warning is logged; the null LocalMember is kept on the item and later steps must
        // handle it.
        if (item.LocalMember == null)
        {
            _logger.Warn("SyncPlainMetadataStrategy: Setting LocalMember to null for SyncPassWorkItem {0}", item);
        }

        // CloudMember is replaced the same way and may also become null.
        item.CloudMember = _syncDataStore.FindCloudByPid(item.ApiMember.Pid);
    }
}
