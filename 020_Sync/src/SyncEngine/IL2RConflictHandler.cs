using Common.DB.Models;

namespace Sync.SyncEngine;

/// <summary>
/// Resolves L2R name conflicts so that a creation can go on.
/// </summary>
public interface IL2RConflictHandler
{
    /// <summary>
    /// Handles any action required for L2R creation when paths are conflicting because of name conflict with upon decrypt unchecked members
    /// </summary>
    /// <param name="localMember"></param>
    void HandleNameConflictWithUncheckedMember(LocalMember localMember);
}
