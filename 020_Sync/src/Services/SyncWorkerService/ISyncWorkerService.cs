using Common.DB.Models;
using Sync.Synchronization;
using Sync.Persistence;

namespace Sync.Services.SyncWorkerService;

/// <summary>
/// Runs the single sync operations, both local to remote and remote to local.
/// </summary>
public interface ISyncWorkerService
{
    /// <summary>
    /// The parent id may be null.
    /// </summary>
    LocalMember GetLocalMemberParent(long? parentId);

    /// <summary>
    /// Walks the subtree and deletes each cloud member that carries the deletion pending flag.
    /// </summary>
    void DeleteAllCloudMembersWithDeletionPendingFlagRecursively(CloudMember cloudMember);

    /// <summary>
    /// Only a OnLine call, nothing will be stored in database, API actions are not logged externally
    /// </summary>
    /// <param name="apiMember"></param>
    /// <param name="cloudMember"></param>
    /// <returns></returns>
    Task<SyncOperationResult> L2RDeleteAction(ApiMember apiMember, CloudMember cloudMember);

    /// <summary>
    /// Only @online operation, nothing will be stored in database, API calls are not logged externally
    /// </summary>
    /// <param name="apiMember"></param>
    /// <param name="parentLocalMember"></param>
    /// <param name="ct"></param>
    /// <returns></returns>
    Task<SyncOperationResult> R2LCreateOperation(ApiMember apiMember, LocalMember parentLocalMember,
        CancellationToken ct);

    /// <summary>
    /// This whole R2L create process is supposed to have no API logging whatsoever.
    /// We don't call API for handling R2L hashes
    /// </summary>
    /// <param name="parentLocalMember"></param>
    /// <param name="localMember"></param>
    /// <param name="cancellationToken"></param>
    /// <param name="localMemberPath"></param>
    /// <returns></returns>
    Task<SyncOperationResult> L2RCreateHandling(LocalMember parentLocalMember, LocalMember localMember,
        CancellationToken cancellationToken, string localMemberPath);

    /// <summary>
    /// Deletes a local element, from physical and database layer
    /// </summary>
    /// <param name="localMember"></param>
    SyncOperationResult R2LDeleteAction(LocalMember localMember, string localMemberPath);

    /// <summary>
    /// Fetches the metadata of the API root at the given path.
    /// </summary>
    Task<ApiMember> GetApiRootMeta(string apiRootPath);

    /// <summary>
    /// Returns the children keyed by a string, so a child can be found straight from its key.
    /// </summary>
    Task<IDictionary<string, ApiMember>> GetChildApiMembers(ApiMember apiMember);

    /// <summary>
    /// Determines whether the synchronization process should examine the lower hierarchical level on path of an item (folder, file).
    /// The definition is, if an item does not exist on either local or remote, the hierarchy traversion should stop on that folder along that path.
    /// For instance: You got a folder that does not exist on any side.
    ///               This folder cannot be updated on either side.
    ///               Therefore we don't need to examine its children.
    /// </summary>
    /// <returns>TRUE, when the hierarchy traversion may continue.</returns>
    bool CheckNextLowerHierarchy(ApiMember apiMember, CloudMember cloudMember, LocalMember localMember,
        SyncOperationResult result);
}
