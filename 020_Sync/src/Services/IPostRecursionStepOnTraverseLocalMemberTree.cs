/*
 * Runs after recursion into a folder and receives the PreRecursionResult produced by the matching
 * pre-recursion step.
 */
using System.Threading;
using Common.DB.Models;

namespace Sync.Services;

public interface IPostRecursionStepOnTraverseLocalMemberTree
{
    void Execute(LocalMember currentFolder, string localPath, string safetyFolderPath,
        PreRecursionResult preRecursionResult, CancellationToken ct);
}
