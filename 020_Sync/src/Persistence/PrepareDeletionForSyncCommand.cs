/*
 * Deletes each given local member that the graph still holds, along with all its descendants, from
 * both the graph and the local repository. Each matching cloud record, found by Pid, is flagged as
 * pending deletion rather than removed. Descendants are collected by a depth-first walk of the
 * graph's children. They are pushed onto a stack above the starting member, so popping deletes
 * them before the member itself.
 */
using System.Collections.Generic;
using System.Linq;
using Common.DB.Models;


namespace Sync.Persistence;

public class PrepareDeletionForSyncCommand : ISyncDataCommand
{
    public IReadOnlyCollection<LocalMember> LocalMembersToDelete { get; set; }

    public void Execute(IUnitOfWork unitOfWork)
    {
        Delete(unitOfWork, LocalMembersToDelete);
    }

    private static void Delete(IUnitOfWork unitOfWork, IEnumerable<LocalMember> localMembers)
    {
        foreach (LocalMember localMember in localMembers)
        {
            Delete(unitOfWork, localMember);
        }
    }

    private static void Delete(IUnitOfWork unitOfWork, LocalMember localMember)
    {
        // Members already gone from the graph are skipped, for example ones removed as descendants
        // of an earlier entry in the list.
        bool localMemberExist = unitOfWork.MemberGraph.ContainsLocalMemberById(localMember.Id);

        if (localMemberExist)
        {
            unitOfWork.MemberGraph.GetLocalMemberById(localMember.Id);
            DeleteMemberAndDescendants(unitOfWork, localMember);
        }
    }

    private static void DeleteMemberAndDescendants(IUnitOfWork unitOfWork, IReadonlyLocalMember localMember)
    {
        Stack<IReadonlyLocalMember> stack = new();
        stack.Push(localMember);

        // All descendants are gathered before any deletion starts, so the walk never reads a
        // partly deleted tree.
        foreach (IReadonlyLocalMember localMemberToDelete in EnumerateDescendantsOf(unitOfWork.MemberGraph, localMember))
        {
            stack.Push(localMemberToDelete);
        }

        // Example: folder A with child B and grandchild C is pushed as A, B, C and deleted as C,
        // B, A.
        while (stack.Any())
        {
            IReadonlyLocalMember memberToDelete = stack.Pop();
            unitOfWork.MemberGraph.Delete(memberToDelete);
            unitOfWork.LocalMemberRepository.DeleteById(memberToDelete.Id);

            SetDeletionPendingForCloudMember(unitOfWork, memberToDelete);
        }
    }

    private static IEnumerable<IReadonlyLocalMember> EnumerateDescendantsOf(IReadonlyMemberGraph memberGraph, IReadonlyLocalMember localMember)
    {
        Stack<IReadonlyLocalMember> stack = new();
        stack.Push(localMember);

        while (stack.Any())
        {
            IReadonlyLocalMember parentLocalMember = stack.Pop();

            foreach (IReadonlyLocalMember childMembers in memberGraph.GetChildrenOf(parentLocalMember))
            {
                stack.Push(childMembers);
                yield return childMembers;
            }
        }
    }

    private static void SetDeletionPendingForCloudMember(IUnitOfWork unitOfWork, IReadonlyLocalMember localMember)
    {
        bool cloudMemberExist = unitOfWork.MemberGraph.ContainsCloudMemberByPid(localMember.Pid);

        if (cloudMemberExist)
        {
            CloudMember cloudMember = unitOfWork.MemberGraph.GetCloudMemberByPid(localMember.Pid);
            // The cloud record is kept and only flagged, so its removal is left for later.
            cloudMember.DeletionPending = true;
            unitOfWork.MemberGraph.Update(cloudMember);
            unitOfWork.CloudMemberRepository.Update(cloudMember);
        }
    }
}
