/*
 * Applies a prepared batch of local changes. Members in LocalMembersToUpdate are written to the
 * graph and local repository only if the graph already holds their Id. Members in
 * LocalMembersToInsert are written only if it does not. Entries in the wrong list are therefore
 * skipped, not failed.
 */
using System.Collections.Generic;
using Common.DB.Models;
using Sync.Persistence.DataTransferObjects;

namespace Sync.Persistence;

public class PrepareInsertAndUpdateForSyncCommand : ISyncDataCommand
{
    public SyncPreparationData SyncPreparationData { get; set; }

    public void Execute(IUnitOfWork unitOfWork)
    {
        // All updates run before any insert.
        Update(unitOfWork, SyncPreparationData.LocalMembersToUpdate);
        Insert(unitOfWork, SyncPreparationData.LocalMembersToInsert);
    }

    private static void Update(IUnitOfWork unitOfWork, IEnumerable<LocalMember> localMembers)
    {
        foreach (LocalMember localMember in localMembers)
        {
            Update(unitOfWork, localMember);
        }
    }

    private static void Update(IUnitOfWork unitOfWork, LocalMember localMember)
    {
        bool localMemberExist = unitOfWork.MemberGraph.ContainsLocalMemberById(localMember.Id);

        if (localMemberExist)
        {
            // The lookup result is discarded; the graph read precedes the update, as in the other
            // commands.
            unitOfWork.MemberGraph.GetLocalMemberById(localMember.Id);

            unitOfWork.MemberGraph.Update(localMember);
            unitOfWork.LocalMemberRepository.Update(localMember);
        }
    }

    private static void Insert(IUnitOfWork unitOfWork, IEnumerable<LocalMember> localMembers)
    {
        foreach (LocalMember localMember in localMembers)
        {
            Insert(unitOfWork, localMember);
        }
    }

    private static void Insert(IUnitOfWork unitOfWork, LocalMember localMember)
    {
        bool localMemberExist = unitOfWork.MemberGraph.ContainsLocalMemberById(localMember.Id);

        if (localMemberExist is false)
        {
            // Here the graph is written before the repository.
            unitOfWork.MemberGraph.Insert(localMember);
            unitOfWork.LocalMemberRepository.Insert(localMember);
        }
    }
}
