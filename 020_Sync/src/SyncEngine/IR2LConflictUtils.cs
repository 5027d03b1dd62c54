using Common.DB.Models;
using Common.DB.Models.BaseModels;

namespace Sync.SyncEngine;

/// <summary>
/// Helpers for detecting conflicts during remote to local syncing.
/// </summary>
public interface IR2LConflictUtils
{
    /// <summary>
    /// Checks whether a given path is a conflicting name with an element in ignore list
    /// </summary>
    /// <param name="localPath"></param>
    /// <returns></returns>
    bool IsIgnoredLocalElement(string localPath);

    /// <summary>
    /// Detects a conflict with a team folder.
    /// </summary>
    bool IsTeamFolderConflict(IReadonlyLocalMember localMember);
}
