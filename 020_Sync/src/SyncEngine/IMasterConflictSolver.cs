using Common.DB.Models;

namespace Sync.SyncEngine;

/// <summary>
/// Renames a local member to its conflict path.
/// </summary>
public interface IMasterConflictSolver
{
    /// <summary>
    /// Renames the given <paramref name="localMember" /> using
    /// <see cref="IConflictResolverStrategies.GetConflictPath" />.
    /// </summary>
    /// <param name="localMember"></param>
    void RenameToConflict(LocalMember localMember);
}
