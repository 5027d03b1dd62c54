/*
 * Derives a syncable state and a validation result for a given API member.
 */
using Common.DB.Models;
using Core.Services;
using Sync.Services;
using Sync.Synchronization;

namespace Sync.Services;

public interface ISyncableStateChangeService
{
    SyncableState GetState(ApiMember apiMember);

    ValidationMemberResult CheckCanSyncApi(ApiMember apiMember);
}
