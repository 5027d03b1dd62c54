/*
 * Deletes every local crypt member whose encrypted name marks a container, together with
 * everything beneath it and the paired cloud members, after clearing the Chash of each container's
 * ancestors. Candidate ids come from the local repository and are kept only if the member graph
 * still holds them. Ancestor invalidation runs before any deletion because the upward walk depends
 * on the graph's parent links and on each ancestor still being present in the graph. Every changed
 * ancestor is written to both the graph and the local repository. Each deletion removes a member
 * from the graph first and then from its repository.
 */
using Common.DB.Models;
using Common.Enumerations;
using Core.Utils;

namespace Sync.Persistence;

public class DeleteAllCryptMemberAndInvalidateParentChashesCommand : ISyncDataCommand
{
    public void Execute(IUnitOfWork unitOfWork)
    {
        // The repository may report ids that the graph no longer holds, so they are filtered out
        // here; otherwise GetLocalMemberById in GetAllContainer would be asked for members the
        // graph lacks.
        var allCryptMemberIds = GetAllLocalCryptMemberIdsFromRepository(unitOfWork.LocalMemberRepository)
                                .Where(unitOfWork.MemberGraph.ContainsLocalMemberById)
                                .ToList();

        // Materialized so that all graph lookups finish before the invalidation and deletion steps
        // change the graph.
        var allCryptContainer = GetAllContainer(unitOfWork, allCryptMemberIds).ToList();

        InvalidateParentChashes(unitOfWork, allCryptContainer);

        DeleteMultipleMemberRecursive(unitOfWork, allCryptContainer);
    }

    private static void DeleteMultipleMemberRecursive(IUnitOfWork unitOfWork, IReadOnlyList<IReadonlyLocalMember> localMembers)
    {
        foreach (var localMember in localMembers)
        {
            DeleteRecursive(unitOfWork, localMember);
        }
    }

    /// <summary>
    /// Post-order deletion: the children are removed before the member itself, and for each member
    /// its cloud counterpart goes before the local record.
    /// </summary>
    private static void DeleteRecursive(IUnitOfWork unitOfWork, IReadonlyLocalMember localMember)
    {
        if (unitOfWork.MemberGraph.HasChildren(localMember))
        {
            DeleteMultipleMemberRecursive(unitOfWork, unitOfWork.MemberGraph.GetChildrenOf(localMember));
        }

        if (TryGetCloudMember(unitOfWork.MemberGraph, localMember, out var cloudMember))
        {
            DeleteFromMemberGraph(unitOfWork.MemberGraph, cloudMember);
            DeleteFromRepository(unitOfWork.CloudMemberRepository, cloudMember);
        }

        DeleteFromMemberGraph(unitOfWork.MemberGraph, localMember);
        DeleteFromRepository(unitOfWork.LocalMemberRepository, localMember);
    }

    /// <summary>
    /// Members whose EncryptedName is not a container name, such as crypt files, are dropped here
    /// and are neither invalidated nor deleted.
    /// </summary>
    private static IEnumerable<LocalMember> GetAllContainer(IUnitOfWork unitOfWork, IList<long> allCryptMember)
    {
        return allCryptMember
               .Select(id => unitOfWork.MemberGraph.GetLocalMemberById(id))
               .Where(IsContainer);
    }

    private static void InvalidateParentChashes(IUnitOfWork unitOfWork, List<LocalMember> allCryptContainer)
    {
        foreach (var container in allCryptContainer)
        {
            InvalidateLocalChashForAllParents(unitOfWork, container);
        }
    }

    /// <summary>
    /// Walks upward until a member has no ParentId or its parent is missing from the graph. For
    /// example, a container C under B under a root A without ParentId clears B, then A, and stops
    /// at A.
    /// </summary>
    private static void InvalidateLocalChashForAllParents(IUnitOfWork unitOfWork, LocalMember localMember)
    {
        var currentLocalMember = localMember;

        while (HasExistingParentInMemberGraph(unitOfWork.MemberGraph, currentLocalMember))
        {
            var localParent = GetLocalParent(unitOfWork.MemberGraph, currentLocalMember);
            InvalidateChash(localParent);
            UpdateMemberGraphAndLocalMemberRepository(unitOfWork, localParent);
            currentLocalMember = localParent;
        }
    }

    private static void UpdateMemberGraphAndLocalMemberRepository(IUnitOfWork unitOfWork, LocalMember parent)
    {
        unitOfWork.MemberGraph.Update(parent);
        unitOfWork.LocalMemberRepository.Update(parent);
    }

    /// <summary>
    /// A missing cloud member gives false with a null out value, so DeleteRecursive skips the cloud
    /// deletion for local-only members.
    /// </summary>
    private static bool TryGetCloudMember(IReadonlyMemberGraph memberGraph, IReadonlyLocalMember localMember, out CloudMember cloudMember)
    {
        if (CloudMemberExists(memberGraph, localMember))
        {
            cloudMember = memberGraph.GetCloudMemberOf(localMember);
            return true;
        }
        else
        {
            cloudMember = null!;
            return false;
        }
    }

    private static void DeleteFromMemberGraph(IMemberGraph memberGraph, CloudMember cloudMember)
    {
        memberGraph.Delete(cloudMember);
    }

    private static void DeleteFromMemberGraph(IMemberGraph memberGraph, IReadonlyLocalMember localMember)
    {
        memberGraph.Delete(localMember);
    }

    private static void DeleteFromRepository(ICloudMemberRepository cloudMemberRepository, CloudMember cloudMember)
    {
        cloudMemberRepository.DeleteByPid(cloudMember.Pid);
    }

    private static void DeleteFromRepository(ILocalMemberRepository localMemberRepository, IReadonlyLocalMember localMember)
    {
        localMemberRepository.DeleteById(localMember.Id);
    }

    /// <summary>
    /// Sets Chash to null in place; callers persist the change through
    /// UpdateMemberGraphAndLocalMemberRepository.
    /// </summary>
    private static void InvalidateChash(LocalMember parent)
    {
        parent.Chash = null!;
    }

    /// <summary>
    /// A parent id the graph does not contain ends the walk the same way as having no parent.
    /// </summary>
    private static bool HasExistingParentInMemberGraph(IReadonlyMemberGraph memberGraph, LocalMember member)
    {
        if (member.ParentId.HasValue)
        {
            return memberGraph.ContainsLocalMemberById(member.ParentId.Value);
        }
        else
        {
            return false;
        }
    }

    private static LocalMember GetLocalParent(IReadonlyMemberGraph memberGraph, LocalMember localMember)
    {
        return memberGraph.GetParentOf(localMember);
    }

    private static bool CloudMemberExists(IReadonlyMemberGraph memberGraph, IReadonlyLocalMember localMember)
    {
        return memberGraph.ContainsCloudMemberOf(localMember);
    }

    private static IList<long> GetAllLocalCryptMemberIdsFromRepository(ILocalMemberRepository localMemberRepository)
    {
        return localMemberRepository.GetAllCryptMemberIds();
    }

    /// <summary>
    /// A null EncryptedName counts as not a container, which avoids calling IsContainerName on
    /// null.
    /// </summary>
    private static bool IsContainer(LocalMember member)
    {
        return member.EncryptedName != null && member.EncryptedName.IsContainerName();
    }
}
