using Common.DB.Models;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;

namespace Sync.Services
{
    public class MoveRecursivelyThroughLocalMembers : IMoveRecursivelyThroughLocalMembers
    {
        private readonly IPostRecursionStepOnTraverseLocalMemberTree _postRecursionAlgorithmStep;
        private readonly IPreRecursionStepOnTraverseLocalMemberTree _preRecursionAlgorithmStep;
        private readonly ITraverseLocalMemberTreeRecursion _recursionAlgorithmStep;

        public MoveRecursivelyThroughLocalMembers(IPreRecursionStepOnTraverseLocalMemberTree preRecursionAlgorithmStep,
            IPostRecursionStepOnTraverseLocalMemberTree postRecursionAlgorithmStep,
            ITraverseLocalMemberTreeRecursion recursionAlgorithmStep)
        {
            _preRecursionAlgorithmStep = preRecursionAlgorithmStep;
            _postRecursionAlgorithmStep = postRecursionAlgorithmStep;
            _recursionAlgorithmStep = recursionAlgorithmStep;
        }

        /// <param name="currentFolder">Originally in cloud, will now be moved to <paramref name="localPath" /> </param>
        /// <param name="parentFolder">Parent of <paramref name="currentFolder" /> </param>
        /// <param name="localPath">Local path where we want to move <paramref name="currentFolder" /> to </param>
        /// <param name="safetyFolderPath">Path where stale files are moved to after recursive move operation is finished</param>
        /// <param name="createSafetyFolder">Whether to create safety folder or not</param>
        /// <param name="ct"></param>
        public void ExecuteRecursively(LocalMember currentFolder, IReadonlyLocalMember parentFolder, string localPath, string safetyFolderPath, bool createSafetyFolder, CancellationToken ct)
        {
            PreRecursionResult preRecursionResult = _preRecursionAlgorithmStep.Execute(currentFolder, parentFolder, localPath, ref safetyFolderPath,
                ref createSafetyFolder, ct);

            // The pre step can stop the traversal for this folder, skipping both the recursion and
            // the post step.
            if (preRecursionResult.Break)
            {
                return;
            }

            // safetyFolderPath and createSafetyFolder may have been changed by the pre step
            // through ref, and the new values are passed down.
            _recursionAlgorithmStep.Execute(ExecuteRecursively, currentFolder, localPath, safetyFolderPath,
                createSafetyFolder, Subfolder(preRecursionResult), ct);

            // A cancellation during the recursion stops the run before the post step changes this
            // folder's state.
            ct.ThrowIfCancellationRequested();

            _postRecursionAlgorithmStep.Execute(currentFolder, localPath, safetyFolderPath, preRecursionResult, ct);
        }

        /// <summary>
        /// Only folders are recursed into; files are handled in the post step.
        /// </summary>
        private static List<LocalMember> Subfolder(PreRecursionResult preRecursionResult) { return preRecursionResult.Children.Where(m => m.IsFolder).ToList(); }
    }
}
