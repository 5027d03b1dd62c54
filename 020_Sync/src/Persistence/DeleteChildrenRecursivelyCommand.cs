/*
 * Deletes every member beneath LocalFolder, leaving out the folder itself and the members whose
 * ids equal the folder's KeyId or OverflowId. Descendants come from the member graph, and their
 * Pids identify the cloud counterparts to remove. Graph entries are removed first, then the local
 * and cloud repository rows in bulk. LocalFolder must be set before Execute runs.
 */
using Common.DB.Models;
using Core.Utils;

namespace Sync.Persistence;

public class DeleteChildrenRecursivelyCommand : ISyncDataCommand
{
    public LocalMember LocalFolder { get; set; }

    public void Execute(IUnitOfWork unitOfWork)
    {
        // The recursive iterator is lazy and reads the live graph, so it is fully enumerated
        // before any graph deletion starts.
        var localMembersToDelete = GetChildrenRecursively(unitOfWork).ToList();

        var localMemberIds = localMembersToDelete.Select(x => x.Id).ToArray();
        // Members without a Pid have no cloud counterpart to remove, so they are dropped from the
        // pid list.
        var cloudMemberPids = localMembersToDelete
                              .Select(x => x.Pid)
                              .Where(p => p != null)
                              .ToArray()!;

        DeleteLocalChildrenFromMemberGraphById(unitOfWork, localMembersToDelete);
        DeleteCloudChildrenFromMemberGraphByPid(unitOfWork, cloudMemberPids);

        unitOfWork.LocalMemberRepository.DeleteByIds(localMemberIds);
        unitOfWork.CloudMemberRepository.DeleteByPids(cloudMemberPids);
    }

    private IEnumerable<IReadonlyLocalMember> GetChildrenRecursively(IUnitOfWork unitOfWork)
    {
        var localMembers = GetChildrenRecursively(unitOfWork, LocalFolder);

        return FilterFoldersCryptMetadata(localMembers);
    }

    /// <summary>
    /// Yields each folder's descendants before the folder itself. For example, a folder F holding
    /// folder A (which contains x) and file y yields x, A, y.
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
    /// The filters compare ids across the whole flattened sequence, so a member matching KeyId or
    /// OverflowId is excluded wherever it appears in the tree.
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

    private static void DeleteLocalChildrenFromMemberGraphById(IUnitOfWork unitOfWork, List<IReadonlyLocalMember> localMembersToDelete)
    {
        localMembersToDelete.ForEach(lm => { unitOfWork.MemberGraph.Delete(lm); });
    }

    /// <summary>
    /// A pid whose cloud member is missing from the graph is skipped here, but it is still passed
    /// to the repository's DeleteByPids.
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
