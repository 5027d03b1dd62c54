/*
 * Collects API members for lookup by pid, with reset, add-or-replace and pid update after a move.
 */
using Common.DB.Models;
namespace Sync.SyncEngine;

public interface IApiMemberCollector
{
    void Reset();
    void AddOrReplace(ApiMember apiMember);
    ApiMember Get(string pid);
    void UpdateApiMemberWithChangedPid(string oldPid, ApiMember apiMemberAfterMove);
}
