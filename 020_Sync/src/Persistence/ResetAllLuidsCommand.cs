/*
 * Clears the Luid of every local member the graph lists, writing each change to the member graph
 * and then to the local repository.
 */
using Common.DB.Models;

namespace Sync.Persistence;

public class ResetAllLuidsCommand : ISyncDataCommand
{
    public void Execute(IUnitOfWork unitOfWork)
    {
        foreach (LocalMember localMember in unitOfWork.MemberGraph.GetLocalMembers())
        {
            localMember.Luid = null;
            unitOfWork.MemberGraph.Update(localMember);
            unitOfWork.LocalMemberRepository.Update(localMember);
        }
    }
}
