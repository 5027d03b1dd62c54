using Common.DB.Models;
using Common.Enumerations;
using Sync.Persistence;
using Sync.Synchronization;
using System.Linq;

namespace Sync.Services.SyncWorkerService;

/// <summary>
/// Holds the rules that let the sync walker decide whether to visit a member's children. Two rules
/// work on the member alone: the folder/result check and the hash comparison.
/// ChildMembersExistOnBothTables queries the sync data store for the children recorded under the
/// local and cloud tables. SyncWorkerService.CheckNextLowerHierarchy combines all three.
/// </summary>
public class HierarchyTraversionRules(ISyncDataStore syncDataStore) : IHierarchyTraversionRules
{
    private readonly ISyncDataStore _syncDataStore = syncDataStore;

    /// <summary>
    /// Children are descended into only for folders whose operation neither failed, nor was put
    /// off to a later run (Cancelled), nor asked to skip recursion.
    /// </summary>
    public bool CanSyncChildren(ApiMember apiMember, SyncOperationResult syncOperationResult) =>
        apiMember.IsFolder
        && !syncOperationResult.SkipRecursiveCallForChildren
        && syncOperationResult.OperationExecutionResult is not OperationExecutionResult.Failed
        && syncOperationResult.OperationExecutionResult is not OperationExecutionResult.Cancelled;

    /// <summary>
    /// A null localMember, or one whose PermissionCheckRequired is true, fails the property
    /// pattern. Otherwise both Chash and Mhash must match the API member, on the local side and on
    /// the cloud side.
    /// </summary>
    public bool MemberIsInSync(LocalMember localMember, CloudMember cloudMember, ApiMember apiMember) =>
        localMember is { PermissionCheckRequired: false }
        && LocalAndApiAreInSync(localMember, apiMember)
        && CloudAndApiAreInSync(cloudMember, apiMember);

    public bool ChildMembersExistOnBothTables(LocalMember localMember, CloudMember cloudMember)
    {
        var localChildren = _syncDataStore.GetLocalChildrenById(localMember.Id);
        var cloudChildren = _syncDataStore.GetCloudMembersByParentPid(cloudMember.Pid);

        // Returns false only when the local table has children but the cloud table has none. For
        // example, 3 local and 0 cloud gives false; 0 local gives true whatever the cloud holds.
        return !localChildren.Any() || cloudChildren.Any();
    }

    private static bool LocalAndApiAreInSync(LocalMember localMember, ApiMember apiMember) =>
        localMember.Chash == apiMember.Chash && localMember.Mhash == apiMember.Mhash;

    private static bool CloudAndApiAreInSync(CloudMember cloudMember, ApiMember apiMember) =>
        cloudMember.Chash == apiMember.Chash && cloudMember.Mhash == apiMember.Mhash;
}
