using System.Threading.Tasks;
using Common.DB.Models;
using Common.Logging;
using Sync.Crypt;
using Sync.Persistence;
using Sync.SyncEngine;
using Sync.Synchronization;

namespace Sync.SyncTemplates.Crypt;

/// <summary>
/// Syncs the metadata of crypt members: the member, its key file and its overflow file are always
/// persisted together, from the server state.
/// </summary>
public class SyncCryptMetadataStrategy : ISyncMetadataStrategy
{
    private readonly ILogger _logger;
    private readonly IMemberHashesInvalidator _memberHashesInvalidator;
    private readonly IMetadataCollector _metadataCollector;
    private readonly ISyncCryptMetadataStrategyHelper _syncCryptMetadataStrategyHelper;
    private readonly ISyncDataStore _syncDataStore;

    public SyncCryptMetadataStrategy(ISyncCryptMetadataStrategyHelper syncCryptMetadataStrategyHelper, ISyncDataStore syncDataStore,
        IMetadataCollector metadataCollector, ILogger logger, IMemberHashesInvalidator memberHashesInvalidator)
    {
        _syncCryptMetadataStrategyHelper = syncCryptMetadataStrategyHelper;
        _syncDataStore = syncDataStore;
        _metadataCollector = metadataCollector;
        _logger = logger;
        _memberHashesInvalidator = memberHashesInvalidator;
    }

    public async Task SyncMetadata(SyncPassWorkItem item)
    {
        var metadata = await _syncCryptMetadataStrategyHelper.CollectMetadataForUpdate(item.LocalMember, item.CloudMember, item.ApiMember,
            item.ParentLocalMemberId.Value);
        _syncDataStore.PersistCryptMetadata(metadata);
        UpdateWorkItemFromDataStore(item);
    }

    /// <summary>
    /// The key and overflow files of a member that is downloaded anew are removed first, so they
    /// are taken from the server again.
    /// </summary>
    public void CleanupMetadataIfExists(LocalMember localMember)
    {
        if (localMember == null) return;
        _syncDataStore.CleanupCryptMetadata(localMember.KeyId, localMember.OverflowId);
    }

    /// <summary>
    /// A merge can come from metadata that went missing locally, so the key file is fetched first
    /// when the api member doesn't carry it yet.
    /// </summary>
    public async Task MergeMetadata(LocalMember existingLocalMember, CloudMember existingCloudMember, ApiMember apiMember)
    {
        if (apiMember.KeyFile == null) await _metadataCollector.AttachCryptMetadataFromApi(apiMember);
        var metadata = await _syncCryptMetadataStrategyHelper.CollectMetadataForUpdate(existingLocalMember, existingCloudMember, apiMember,
            existingLocalMember.ParentId.Value);
        _syncDataStore.PersistCryptMetadata(metadata);
    }

    /// <summary>
    /// A new folder is stored with its hashes cleared, as a plain one is, so its children are
    /// visited and added before it counts as in sync.
    /// </summary>
    public async Task SyncMetadataForR2LCreate(LocalMember existingLocalMember, CloudMember existingCloudMember, ApiMember apiMember, long parentLocalId)
    {
        var metadata = await _syncCryptMetadataStrategyHelper.CollectMetadataForUpdate(existingLocalMember, existingCloudMember, apiMember, parentLocalId);
        if (apiMember.IsFolder) _memberHashesInvalidator.InvalidateBeforeAddingChildren(metadata.UpdatedLocalMember);
        _syncDataStore.PersistCryptMetadata(metadata);
    }

    public async Task SyncMetadataForR2LRenameMove(SyncPassWorkItem item, long newParentLocalId)
    {
        var metadata = await _syncCryptMetadataStrategyHelper.CollectMetadataForR2LRenameMove(item.LocalMember, item.CloudMember, item.ApiMember,
            newParentLocalId);
        _syncDataStore.PersistCryptMetadata(metadata);
        UpdateWorkItemFromDataStore(item);
    }

    private void UpdateWorkItemFromDataStore(SyncPassWorkItem item)
    {
        item.LocalMember = _syncDataStore.FindLocalByPid(item.ApiMember.Pid);
        if (item.LocalMember == null)
        {
            _logger.Warn("SyncCryptMetadataStrategy: Setting LocalMember to null for SyncPassWorkItem {0}", item);
        }

        item.CloudMember = _syncDataStore.FindCloudByPid(item.ApiMember.Pid);
    }
}
