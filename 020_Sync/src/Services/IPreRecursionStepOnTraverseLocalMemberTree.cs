/*
 * The safety folder path and the create flag are passed by ref, so the step can change them for
 * the caller before recursion continues.
 */
using System.Threading;
using Common.DB.Models;

namespace Sync.Services;

public interface IPreRecursionStepOnTraverseLocalMemberTree
{
    PreRecursionResult Execute(LocalMember currentFolder, IReadonlyLocalMember parentFolder, string localPath, ref string safetyFolderPath, ref bool createSafetyFolder, CancellationToken ct);
}
