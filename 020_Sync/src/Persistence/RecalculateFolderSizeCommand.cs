/*
 * Sets the local root folder's Size to the total of all non-folder local members in the graph,
 * then copies that value to the cloud member sharing the root's Pid. For example, files of 10 and
 * 25 anywhere in the tree give the root a Size of 35. With no local members, nothing is written on
 * either side.
 */
using Common.DB.Models;

namespace Sync.Persistence;

public class RecalculateFolderSizeCommand : ISyncDataCommand
{
    public void Execute(IUnitOfWork unitOfWork)
    {
        UpdateLocalMember(unitOfWork, out var localRootFolder);
        UpdateCloudMember(unitOfWork, localRootFolder);
    }

    private static void UpdateLocalMember(IUnitOfWork unitOfWork, out LocalMember? localRootFolder)
    {
        var localMembers = unitOfWork.MemberGraph.GetLocalMembers();

        if (!localMembers.Any())
        {
            localRootFolder = null;
            return;
        }

        // Every file in the graph counts, whatever its depth; folders are excluded, so the root's
        // own earlier Size does not feed into the new total.
        var totalSize = localMembers.Where(m => !m.IsFolder).Select(m => m.Size).Sum();
        localRootFolder = unitOfWork.MemberGraph.GetLocalMemberRoot();
        localRootFolder.Size = totalSize;
        unitOfWork.MemberGraph.Update(localRootFolder);
        unitOfWork.LocalMemberRepository.Update(localRootFolder);
    }

    private static void UpdateCloudMember(IUnitOfWork unitOfWork, LocalMember? localRootFolder)
    {
        var cloudMembers = unitOfWork.MemberGraph.GetCloudMembers();

        // The cloud update also needs the local root, so an empty local graph skips this step.
        if (!cloudMembers.Any() || localRootFolder == null)
        {
            return;
        }

        // The cloud root is matched by Pid; if nothing matches, the cloud side is left unchanged.
        var cloudRootFolder = cloudMembers.FirstOrDefault(m => m.Pid == localRootFolder.Pid);

        if (cloudRootFolder == null)
        {
            return;
        }

        cloudRootFolder.Size = localRootFolder.Size;
        unitOfWork.MemberGraph.Update(cloudRootFolder);
        unitOfWork.CloudMemberRepository.Update(cloudRootFolder);
    }
}
