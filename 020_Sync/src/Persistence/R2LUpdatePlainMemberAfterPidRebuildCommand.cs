/*
 * Plain counterpart of R2LUpdateCryptMemberAfterPidRebuildCommand: only the main pair is written.
 * LocalMember is updated in both the graph and its repository, and CloudMember is inserted as a
 * new row.
 */
using Common.DB.Models;

namespace Sync.Persistence;

public class R2LUpdatePlainMemberAfterPidRebuildCommand : ISyncDataCommand
{
    public LocalMember LocalMember { get; set; } = null!;
    public CloudMember CloudMember { get; set; } = null!;

    public void Execute(IUnitOfWork unitOfWork)
    {
        UpdateMainMember(unitOfWork);
    }

    private void UpdateMainMember(IUnitOfWork unitOfWork)
    {
        Update(unitOfWork, LocalMember);
        Insert(unitOfWork, CloudMember);
    }

    private static void Update(IUnitOfWork unitOfWork, LocalMember localMember)
    {
        // The lookup result is thrown away; the graph and repository are updated with the caller's
        // LocalMember object.
        LoadLocalMember(unitOfWork, localMember);
        unitOfWork.MemberGraph.Update(localMember);
        unitOfWork.LocalMemberRepository.Update(localMember);
    }

    private static void Insert(IUnitOfWork unitOfWork, CloudMember cloudMember)
    {
        // Repository insert comes before graph insert, matching the order used by the other insert
        // paths.
        unitOfWork.CloudMemberRepository.Insert(cloudMember);
        unitOfWork.MemberGraph.Insert(cloudMember);
    }

    private static void LoadLocalMember(IUnitOfWork unitOfWork, LocalMember localMember)
    {
        _ = unitOfWork.MemberGraph.GetLocalMemberById(localMember.Id);
    }
}
