using Core.Models;

namespace Sync.SyncEngine;

/// <summary>
/// Takes a snapshot of the files on disk.
/// </summary>
public interface ILocalChangeset
{
    /// <summary>
    /// Builds a fileSnapshot of all LocalMember files on disk
    /// </summary>
    /// <param name="token"></param>
    /// <param name="startPath">Directory to start with. If null, build snapshot of all directories. </param>
    IList<FileSystemEntry> Build(CancellationToken token, string startPath = null);
}
