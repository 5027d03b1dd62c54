using Common.DB.Models;

namespace Sync.SyncEngine;

/// <summary>
/// Renames to a conflict name before the sync runs.
/// </summary>
public interface IPreSyncConflictSolver
{
    /// <summary>
    /// Renames path to conflict using given localMember using
    /// <see cref = "IConflictResolverStrategies.GetConflictPath" />.
    /// The new name is returned.
    /// </summary>
    /// <param name="localMember" ></param>
    void RenameNameToConflict(LocalMember localMember, ref string conflictName);
}
