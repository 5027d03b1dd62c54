using Common.DB.Models;
using Common.DB.Models.BaseModels;
using System.Threading.Tasks;
using Sync.Synchronization;
using Sync.Synchronization.SyncEngine;

namespace Sync.SyncTemplates;

/// <summary>
/// Syncs the metadata of members.
/// </summary>
public interface ISyncMetadataStrategy
{
    /// <summary>
    /// Syncs the metadata of the work item.
    /// </summary>
    Task SyncMetadata(SyncPassWorkItem item);

    /// <summary>
    /// Cleans up the synced metadata
    /// </summary>
    /// <param name="localMember">LocalMember for which the metadata should be cleaned up</param>
    void CleanupMetadataIfExists(LocalMember localMember);

    /// <summary>
    /// Merges metadata
    /// </summary>
    /// <param name="existingCloudMember"></param>
    /// <param name="existingLocalMember"></param>
    /// <param name="apiMember"></param>
    /// <returns></returns>
    Task MergeMetadata(LocalMember existingLocalMember, CloudMember existingCloudMember, ApiMember apiMember);

    /// <summary>
    /// Executes the post processing that needs to be done for a R2L Create operation
    /// </summary>
    /// <param name="existingLocalMember"></param>
    /// <param name="existingCloudMember"></param>
    /// <param name="apiMember"></param>
    /// <param name="parentLocalId"></param>
    /// <returns></returns>
    Task SyncMetadataForR2LCreate(LocalMember existingLocalMember, CloudMember existingCloudMember, ApiMember apiMember, long parentLocalId);

    /// <summary>
    /// Executes the post processing that needs to be done for a R2L Rename / Move operation
    /// </summary>
    /// <param name="item"></param>
    /// <param name="newParentLocalId"></param>
    /// <returns></returns>
    Task SyncMetadataForR2LRenameMove(SyncPassWorkItem item, long newParentLocalId);
}
