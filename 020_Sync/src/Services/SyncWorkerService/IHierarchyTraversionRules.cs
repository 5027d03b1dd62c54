/*
 * Boolean checks for hierarchy traversal: may children be synced, is a member in sync, do children
 * exist in both tables.
 */
using Common.DB.Models;
using Sync.Synchronization;

namespace Sync.Services.SyncWorkerService;

public interface IHierarchyTraversionRules
{
    bool CanSyncChildren(ApiMember apiMember, SyncOperationResult syncOperationResult);
    bool MemberIsInSync(LocalMember localMember, CloudMember cloudMember, ApiMember apiMember);
    bool ChildMembersExistOnBothTables(LocalMember localMember, CloudMember cloudMember);
}
