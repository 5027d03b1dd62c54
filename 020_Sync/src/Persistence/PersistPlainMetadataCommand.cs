/*
 * Writes one local record and one cloud record, each to both the member graph and its repository.
 * A record whose Id the graph already holds is updated; otherwise it is inserted.
 */
using Common.DB.Models;

namespace Sync.Persistence;

public class PersistPlainMetadataCommand : ISyncDataCommand
{
    public LocalMember LocalMember { get; set; }
    public CloudMember CloudMember { get; set; }

    public void Execute(IUnitOfWork unitOfWork)
    {
        // The update path writes the graph, then the repository. The insert path writes the
        // repository, then the graph.
        if (TryLoadMember(unitOfWork.MemberGraph, LocalMember))
        {
            unitOfWork.MemberGraph.Update(LocalMember);
            unitOfWork.LocalMemberRepository.Update(LocalMember);
        }
        else
        {
            unitOfWork.LocalMemberRepository.Insert(LocalMember);
            unitOfWork.MemberGraph.Insert(LocalMember);
        }

        if (TryLoadMember(unitOfWork.MemberGraph, CloudMember))
        {
            unitOfWork.MemberGraph.Update(CloudMember);
            unitOfWork.CloudMemberRepository.Update(CloudMember);
        }
        else
        {
            unitOfWork.CloudMemberRepository.Insert(CloudMember);
            unitOfWork.MemberGraph.Insert(CloudMember);
        }
    }

    /// <summary>
    /// The lookup result is discarded; only the Contains check decides which branch Execute takes.
    /// </summary>
    private static bool TryLoadMember(IReadonlyMemberGraph memberGraph, LocalMember localMember)
    {
        if (memberGraph.ContainsLocalMemberById(localMember.Id))
        {
            memberGraph.GetLocalMemberById(localMember.Id);
            return true;
        }

        return false;
    }

    private static bool TryLoadMember(IReadonlyMemberGraph memberGraph, CloudMember cloudMember)
    {
        if (memberGraph.ContainsCloudMemberById(cloudMember.Id))
        {
            memberGraph.GetCloudMemberById(cloudMember.Id);
            return true;
        }

        return false;
    }
}
