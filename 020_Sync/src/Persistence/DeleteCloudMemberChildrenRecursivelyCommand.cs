/*
 * Removes the cloud counterparts of every member beneath LocalFolder, while the local members stay
 * in both the graph and the local repository. The folder itself is not part of the tree walk, and
 * members whose ids equal the folder's KeyId or OverflowId are excluded. Cloud entries leave the
 * graph first, then the repository in one bulk call by pid.
 */
using Common.DB.Models;
using Core.Utils;

namespace Sync.Persistence;

public class DeleteCloudMemberChildrenRecursivelyCommand : ISyncDataCommand
{
    public LocalMember LocalFolder { get; set; }

    public void Execute(IUnitOfWork unitOfWork)
    {
        // Enumerated completely before the graph changes, because the lazy traversal reads the
        // live graph.
        var localMembersToDelete = GetChildrenRecursively(unitOfWork).ToList();

        // Local members without a Pid have no cloud counterpart and are skipped.
        var cloudMemberPids = localMembersToDelete
                              .Select(x => x.Pid)
                              .Where(p => p != null)
                              .ToArray()!;

        DeleteCloudChildrenFromMemberGraphByPid(unitOfWork, cloudMemberPids);

        unitOfWork.CloudMemberRepository.DeleteByPids(cloudMemberPids);
    }

    private IEnumerable<IReadonlyLocalMember> GetChildrenRecursively(IUnitOfWork unitOfWork)
    {
        var localMembers = GetChildrenRecursively(unitOfWork, LocalFolder);

        return FilterFoldersCryptMetadata(localMembers);
    }

    /// <summary>
    /// Depth-first traversal that yields the contents of a subfolder before the subfolder itself.
    /// </summary>
    private static IEnumerable<IReadonlyLocalMember> GetChildrenRecursively(IUnitOfWork unitOfWork, IReadonlyLocalMember folder)
    {
        var children = unitOfWork.MemberGraph.GetChildrenOf(folder);

        foreach (var child in children)
        {
            if (child.IsFolder)
            {
                foreach (var grandChild in GetChildrenRecursively(unitOfWork, child))
                {
                    yield return grandChild;
                }
            }

            yield return child;
        }
    }

    /// <summary>
    /// Keeps the folder's own key and overflow members, so their cloud counterparts are not
    /// deleted.
    /// </summary>
    private IEnumerable<IReadonlyLocalMember> FilterFoldersCryptMetadata(IEnumerable<IReadonlyLocalMember> children)
    {
        var enumerable = children;

        if (LocalFolder.KeyId.HasValue)
        {
            enumerable = enumerable.Where(lm => lm.Id != LocalFolder.KeyId);
        }

        if (LocalFolder.OverflowId.HasValue)
        {
            enumerable = enumerable.Where(lm => lm.Id != LocalFolder.OverflowId);
        }

        return enumerable;
    }

    /// <summary>
    /// Pids that the graph does not hold are skipped, but the repository call still receives every
    /// pid.
    /// </summary>
    private static void DeleteCloudChildrenFromMemberGraphByPid(IUnitOfWork unitOfWork, IEnumerable<string> pids)
    {
        foreach (var pid in pids)
        {
            if (unitOfWork.MemberGraph.ContainsCloudMemberByPid(pid))
            {
                var cloudMember = unitOfWork.MemberGraph.GetCloudMemberByPid(pid);
                unitOfWork.MemberGraph.Delete(cloudMember);
            }
        }
    }
}
