/*
 * Records the results of creating a file locally. The local and cloud members are both looked up
 * by the creation data's Pid. The local member takes the new Luid and Chash, and the new Size when
 * one is given, and the cloud member's PendingTransferState is set to None. Each member is written
 * to the graph before its repository.
 */
using Common.DB.Models;
using Common.Enumerations;
using JetBrains.Annotations;
using Sync.Persistence.DataTransferObjects;

namespace Sync.Persistence;

public class UpdateMembersAfterCreateFileLocallyCommand : ISyncDataCommand
{
    [CanBeNull] public FileCreationData CreationData { get; set; }

    public void Execute(IUnitOfWork unitOfWork)
    {
        LocalMember localMember = unitOfWork.MemberGraph.GetLocalMemberByPid(CreationData!.Pid);
        CloudMember cloudMember = unitOfWork.MemberGraph.GetCloudMemberByPid(CreationData!.Pid);

        UpdateMember(localMember);
        SaveMember(unitOfWork, localMember);

        UpdateMember(cloudMember);
        PersistMember(unitOfWork, cloudMember);
    }

    private static void SaveMember(IUnitOfWork unitOfWork, LocalMember localMember)
    {
        unitOfWork.MemberGraph.Update(localMember);
        unitOfWork.LocalMemberRepository.Update(localMember);
    }

    private static void UpdateMember(CloudMember cloudMember)
    {
        cloudMember.PendingTransferState = PendingTransferState.None;
    }

    private static void PersistMember(IUnitOfWork unitOfWork, CloudMember cloudMember)
    {
        unitOfWork.MemberGraph.Update(cloudMember);
        unitOfWork.CloudMemberRepository.Update(cloudMember);
    }

    private void UpdateMember(LocalMember localMember)
    {
        localMember.Luid = CreationData!.LocalMemberLuid!;
        localMember.Chash = CreationData!.LocalMemberChash!;
        // A null LocalMemberSize leaves the member's existing Size unchanged.
        if (CreationData!.LocalMemberSize is not null)
            localMember.Size = CreationData!.LocalMemberSize!.Value;
    }
}
