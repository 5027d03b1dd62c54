/*
 * Writes a batch of local members. A discarded read by id comes before each graph Update, and the
 * repository receives the full list through one UpdateAll call once every graph update is done.
 */
using System.Collections.Generic;
using Common.DB.Models;
using JetBrains.Annotations;

namespace Sync.Persistence;

public class UpdateAllCommand : ISyncDataCommand
{
    public List<LocalMember> LocalMembers { private get; [CanBeNull] set; }

    public void Execute(IUnitOfWork unitOfWork)
    {
        foreach (LocalMember localMember in LocalMembers!)
        {
            LoadMemberIntoBuffer(unitOfWork, localMember.Id);
            unitOfWork.MemberGraph.Update(localMember);
        }

        unitOfWork.LocalMemberRepository.UpdateAll(LocalMembers!);
    }

    private static void LoadMemberIntoBuffer(IUnitOfWork unitOfWork, long localMemberId)
    {
        unitOfWork.MemberGraph.GetLocalMemberById(localMemberId);
    }
}
