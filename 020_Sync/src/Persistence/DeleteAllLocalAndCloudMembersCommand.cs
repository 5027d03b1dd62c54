/*
 * Deletes every local and cloud member that the member graph currently holds from both
 * repositories, then empties the graph. The graph is cleared last because both id lists are read
 * from it. Repository records whose ids the graph does not hold are not part of these deletions.
 */
using Common.DB.Models;
using Common.Enumerations;

namespace Sync.Persistence;

public class DeleteAllLocalAndCloudMembersCommand : ISyncDataCommand
{
    public void Execute(IUnitOfWork unitOfWork)
    {
        DeleteAllLocalMembers(unitOfWork);
        DeleteAllCloudMembers(unitOfWork);

        unitOfWork.MemberGraph.Clear();
    }

    private static void DeleteAllLocalMembers(IUnitOfWork unitOfWork)
    {
        var localMemberIds =
            unitOfWork.MemberGraph.GetLocalMembers().Select(m => m.Id).ToArray();

        unitOfWork.LocalMemberRepository.DeleteByIds(localMemberIds);
    }

    private static void DeleteAllCloudMembers(IUnitOfWork unitOfWork)
    {
        var cloudMemberIds =
            unitOfWork.MemberGraph.GetCloudMembers().Select(m => m.Id)
                      .ToList();

        unitOfWork.CloudMemberRepository.DeleteByIds(cloudMemberIds);
    }
}
