/*
 * Walks local members recursively from a folder, carrying the local path, the safety folder path
 * and a flag that says whether to create it.
 */
using System.Threading;
using Common.DB.Models;

namespace Sync.Services;

public interface IMoveRecursivelyThroughLocalMembers
{
    void ExecuteRecursively(LocalMember currentFolder, IReadonlyLocalMember parentFolder, string localPath,
        string safetyFolderPath, bool createSafetyFolder, CancellationToken ct);
}
