/*
 * Builds a sync pass work item from API, cloud, local and parent local members, current-level API
 * members and the sync session.
 */
using Common.DB.Models;
using Sync.Synchronization;
using Sync.Synchronization.SyncEngine;

namespace Sync.SyncEngine;

public interface IWorkItemInitializer
{
    Task<SyncPassWorkItem> InitWorkItem(ApiMember apiMember, CloudMember cloudMember, LocalMember localMember, LocalMember parentLocalMember,
        IDictionary<string, ApiMember> currentLevelApiMember, ISyncSession syncSession);
}
