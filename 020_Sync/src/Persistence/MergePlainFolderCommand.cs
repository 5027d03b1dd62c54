/*
 * Merges a folder's API metadata into the stored records of one existing local member. The API
 * member is mapped to a fresh LocalMember and CloudMember. The local one takes the parent and
 * subscription type from Metadata, keeps the stored Id and Luid, and has its hashes invalidated.
 * The local record is then updated in both the member graph and the local repository. The cloud
 * record is updated if one exists and inserted otherwise, and is matched by the existing local
 * member's Pid.
 */
using AutoMapper;
using Common.DB.Models;
using Common.DB.Models.BaseModels;
using Sync.Persistence.DataTransferObjects;
using Sync.SyncEngine;

namespace Sync.Persistence;

public class MergePlainFolderCommand : ISyncDataCommand
{
    public MetadataForMerge Metadata { get; set; }
    public IMemberHashesInvalidator MemberHashesInvalidator { get; set; }
    public IMapper Mapper { get; set; }

    public void Execute(IUnitOfWork unitOfWork)
    {
        // The stored member is read before mapping because the mapped copy needs its Id and Luid,
        // and the cloud lookup needs its Pid.
        LocalMember existingLocalMember = unitOfWork.MemberGraph.GetLocalMemberById(Metadata.LocalMemberId);
        LocalMember mappedLocalMember = PrepareLocalMember(existingLocalMember);
        CloudMember mappedCloudMember = PrepareCloudMember();

        UpdateLocalMember(unitOfWork, mappedLocalMember);
        InsertOrUpdateCloudMember(unitOfWork, mappedCloudMember, existingLocalMember.Pid);
    }

    private LocalMember PrepareLocalMember(LocalMember existingLocalMember)
    {
        LocalMember mappedLocalMember = Mapper.Map<LocalMember>(Metadata.ApiMember);
        mappedLocalMember.ParentId = Metadata.LocalMemberParentId;
        mappedLocalMember.SubscriptionType = Metadata.LocalMemberSubscriptionType;
        // Copying Id and Luid makes the mapped object replace the stored record rather than become
        // a new one.
        mappedLocalMember.Id = existingLocalMember.Id;
        mappedLocalMember.Luid = existingLocalMember.Luid;
        MemberHashesInvalidator.InvalidateBeforeAddingChildren(mappedLocalMember);
        return mappedLocalMember;
    }

    private CloudMember PrepareCloudMember() => Mapper.Map<CloudMember>(Metadata.ApiMember);

    private static void UpdateLocalMember(IUnitOfWork unitOfWork, LocalMember localMember)
    {
        unitOfWork.MemberGraph.Update(localMember);
        unitOfWork.LocalMemberRepository.Update(localMember);
    }

    private static void InsertOrUpdateCloudMember(IUnitOfWork unitOfWork, CloudMember mappedCloudMember, string existingLocalMemberPid)
    {
        // The cloud record is matched by the stored local member's Pid, not by the API member's
        // Pid.
        bool cloudMemberExists = unitOfWork.MemberGraph.ContainsCloudMemberByPid(existingLocalMemberPid);
        if (cloudMemberExists)
        {
            CloudMember cloudMember = unitOfWork.MemberGraph.GetCloudMemberByPid(existingLocalMemberPid);
            mappedCloudMember.Id = cloudMember.Id;
            // These two flags come from the stored record, so the freshly mapped values never
            // overwrite them on update.
            mappedCloudMember.DeletionPending = cloudMember.DeletionPending;
            mappedCloudMember.PendingTransferState = cloudMember.PendingTransferState;

            unitOfWork.MemberGraph.Update(mappedCloudMember);
            unitOfWork.CloudMemberRepository.Update(mappedCloudMember);
        }
        else
        {
            unitOfWork.CloudMemberRepository.Insert(mappedCloudMember);
            unitOfWork.MemberGraph.Insert(mappedCloudMember);
        }
    }
}
