/*
 * Resolves local conflicts by renaming to a conflict name, renaming then triggering L2R creation,
 * merging with cloud and API members, or replacing a luid.
 */
using Common.DB.Models;

namespace Sync.SyncEngine;

public interface IConflictSolver
{
    void RenameToConflict(LocalMember localMember);

    void RenameAndTriggerL2RCreation(LocalMember localMember);

    Task Merge(LocalMember conflictingLocalMember, CloudMember conflictingCloudMember, ApiMember apiMember);

    void ReplaceLuidOnConflictingLocalMember(LocalMember localMember);
}
