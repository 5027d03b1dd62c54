/*
 * Writes one local member: reads it by id through the graph and discards the result, updates the
 * graph with the given instance, then updates the repository. LocalMember must be set before
 * Execute.
 */
using Common.DB.Models;
using JetBrains.Annotations;

namespace Sync.Persistence;

public class UpdateCommand : ISyncDataCommand
{
    [CanBeNull] public LocalMember LocalMember { get; set; }

    public void Execute(IUnitOfWork unitOfWork)
    {
        LoadMemberIntoBuffer(unitOfWork, LocalMember!.Id);
        unitOfWork.MemberGraph.Update(LocalMember!);
        unitOfWork.LocalMemberRepository.Update(LocalMember!);
    }

    private static void LoadMemberIntoBuffer(IUnitOfWork unitOfWork, long localMemberId)
    {
        unitOfWork.MemberGraph.GetLocalMemberById(localMemberId);
    }
}
