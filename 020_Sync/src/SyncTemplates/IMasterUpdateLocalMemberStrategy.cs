using Common.DB.Models;
using Sync.Synchronization.SyncEngine;

namespace Sync.SyncTemplates;

/// <summary>
/// Renames a local member only in the database.
/// </summary>
public interface IMasterUpdateLocalMemberStrategy
{
    /// <summary>
    /// Renames a local member logically, without calling the physical filesystem.
    /// Note that a rename triggers folders being renamed AND children of folders must be invalidated
    /// </summary>
    /// <param name="folder"></param>
    /// <param name="newName"></param>
    void Rename(LocalMember folder, string newName);
}
