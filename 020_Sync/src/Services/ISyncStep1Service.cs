using Common.Enumerations;
using Sync.Synchronization;

namespace Sync.Services;

/// <summary>
/// Splits each work item into steps run before its children and steps run after them. The split
/// keeps renames and creations in a safe order.
/// </summary>
public interface ISyncStep1Service
{
    /// <summary>
    /// Provides the pre-children sync steps
    /// upload and download, making sure the parent folder for the upload exists afterwards
    /// rename items logically behind parent, so that the renaming:
    /// - does not interfere with further enumerating subitems
    /// - does not invalidate hashes during further enumerating subitems
    /// 
    /// Pre children sync step will be executed
    /// </summary>
    /// <param name="ct">Cancellation token, that should be called reguarly</param>
    /// <param name="item">the sync pass work item, including all necessary information for performing the action</param>
    Task<SyncStep1Result> PreChildrenSyncStep(CancellationToken ct, SyncPassWorkItem item);

    /// <summary>
    /// Provides the post-children sync steps
    /// delete and create, making sure the folders are on the other side afterwards
    /// 
    /// Post children sync step will be executed
    /// </summary>
    /// <param name="ct">Cancellation token, that should be called reguarly</param>
    /// <param name="item">the sync pass work item, including all necessary information for performing the action</param>
    Task<SyncStep1Result> PostChildrenSyncSteps(CancellationToken ct, SyncPassWorkItem item);

}
