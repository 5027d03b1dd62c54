/*
 * Clears the Chash of the local root member and saves each change through the local repository. In
 * a team folder sync it also clears the first child of the root that passes IsUsersFolder, and if
 * that folder has children, its first child as well. The graph instances are changed in place, but
 * MemberGraph.Update is not called.
 */
using Common.DB.Models;
using Core.Utils;

namespace Sync.Persistence;

public class InvalidateRootCHashPersistentCommand : ISyncDataCommand
{
    public bool IsTeamfolderSync { get; init; }

    public void Execute(IUnitOfWork unitOfWork)
    {
        var localMemberRoot = unitOfWork.MemberGraph.GetLocalMemberRoot();
        var localMembersToInvalidate = new List<LocalMember>{localMemberRoot};

        if (IsTeamfolderSync)
        {
            // First throws if the root has no child that passes IsUsersFolder, so a team folder
            // sync needs that folder to exist.
            var localMemberUsersFolder = (LocalMember)unitOfWork.MemberGraph.GetChildrenOf(localMemberRoot).First(child => child.IsUsersFolder());
            localMembersToInvalidate.Add(localMemberUsersFolder);

            if (UserIsChecked(unitOfWork, localMemberUsersFolder, out var children))
            {
                var localMemberUser = children.Cast<LocalMember>().First();
                localMembersToInvalidate.Add(localMemberUser);
            }
        }

        foreach (var localMember in localMembersToInvalidate)
        {
            localMember.Chash = null!;
            unitOfWork.LocalMemberRepository.Update(localMember);
        }
    }

    /// <summary>
    /// Returns true when the given folder has any children in the graph and passes those children
    /// out.
    /// </summary>
    private static bool UserIsChecked(IUnitOfWork unitOfWork, LocalMember user, out IReadOnlyList<IReadonlyLocalMember> children)
    {
        children = unitOfWork.MemberGraph.GetChildrenOf(user);
        return children.Any();
    }
}
