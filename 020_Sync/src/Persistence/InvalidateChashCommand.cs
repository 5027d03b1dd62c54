/*
 * Clears the Chash of the local member in the member graph that has the same Id as the given
 * member, and updates only the graph; the local repository is not written here.
 */
using Common.DB.Models;
using SQLite;

namespace Sync.Persistence;

public class InvalidateChashCommand : ISyncDataCommand
{
    private readonly IReadonlyLocalMember _readonlyLocalMember;

    public InvalidateChashCommand(IReadonlyLocalMember readonlyLocalMember)
    {
        _readonlyLocalMember = readonlyLocalMember;
    }

    public void Execute(IUnitOfWork unitOfWork)
    {
        // The graph's own instance is fetched by id, and that instance is changed instead of the
        // read-only view passed to the constructor.
        var localMember = unitOfWork.MemberGraph.GetLocalMemberById(_readonlyLocalMember.Id);

        localMember.Chash = null!;
        unitOfWork.MemberGraph.Update(localMember);
    }
}
