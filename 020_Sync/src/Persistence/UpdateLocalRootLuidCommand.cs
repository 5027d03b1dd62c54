/*
 * Replaces the local root's Luid with NewLuid on the instance returned by the graph, then writes
 * that instance to the graph and to the local repository.
 */
using Common.DB.Models;
using JetBrains.Annotations;

namespace Sync.Persistence;

public class UpdateLocalRootLuidCommand : ISyncDataCommand
{
    [CanBeNull] public string NewLuid { get; set; }

    public void Execute(IUnitOfWork unitOfWork)
    {
        LocalMember localRoot = unitOfWork.MemberGraph.GetLocalMemberRoot();
        localRoot.Luid = NewLuid!;
        unitOfWork.MemberGraph.Update(localRoot);
        unitOfWork.LocalMemberRepository.Update(localRoot);
    }
}
