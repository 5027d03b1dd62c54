/*
 * Assigns each local member the Luid mapped to its id. The member is read through the graph, given
 * its new Luid, and written to the graph and then to the local repository.
 */
using System.Collections.Generic;
using Common.DB.Models;
using JetBrains.Annotations;

namespace Sync.Persistence;

public class UpdateLuidsFromIdsCommand : ISyncDataCommand
{
    [CanBeNull] public Dictionary<long, string> IdsToLuids { get; set; }

    public void Execute(IUnitOfWork unitOfWork)
    {
        foreach (long id in IdsToLuids!.Keys)
        {
            LocalMember member = unitOfWork.MemberGraph.GetLocalMemberById(id);
            member.Luid = IdsToLuids[id];
            unitOfWork.MemberGraph.Update(member);
            unitOfWork.LocalMemberRepository.Update(member);
        }
    }
}
