/*
 * Executes a caller-supplied recursion callback for a folder, given its subfolders, local path,
 * safety folder settings and cancellation token.
 */
using Common.DB.Models;

namespace Sync.Services;

public interface ITraverseLocalMemberTreeRecursion
{
    void Execute(Action<LocalMember, IReadonlyLocalMember, string, string, bool,
        CancellationToken> recursionMethod,
        LocalMember currentFolder,
        string localPath,
        string safetyFolderPath,
        bool createSafetyFolder,
        List<LocalMember> subfolder,
        CancellationToken ct);
}
