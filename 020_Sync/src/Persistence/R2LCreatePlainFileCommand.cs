/*
 * Records a remote-to-local file creation. The API member is mapped to a LocalMember, placed under
 * the parent and subscription type from Metadata, with its hashes invalidated for download. It is
 * also mapped to a CloudMember marked with a pending download. If Metadata supplies a parent Luid,
 * the local parent gets that Luid, has its hashes invalidated, and is saved. The file's local and
 * cloud records are then both matched by the API member's Pid. A match keeps its stored identity
 * and is updated; otherwise the record is inserted, in both the member graph and its repository.
 */
using AutoMapper;
using Common.DB.Models;
using Common.Enumerations;
using Sync.Persistence.DataTransferObjects;
using Sync.SyncEngine;

namespace Sync.Persistence;

public class R2LCreatePlainFileCommand : ISyncDataCommand
{
    public MetadataForR2LCreate Metadata { get; set; }
    public IMemberHashesInvalidator MemberHashesInvalidator { get; set; }
    public IMapper Mapper { get; set; }

    public void Execute(IUnitOfWork unitOfWork)
    {
        // Both records are mapped before any write, and the parent is saved before the file.
        LocalMember mappedLocalMember = PrepareLocalMember();
        CloudMember mappedCloudMember = PrepareCloudMember();

        // A null parent Luid leaves the parent record untouched.
        if (Metadata.LocalMemberParentLuid is not null)
        {
            LocalMember localParent = PrepareLocalParent(unitOfWork);
            UpdateLocalParent(unitOfWork, localParent);
        }

        InsertOrUpdateLocalMember(unitOfWork, mappedLocalMember);
        InsertOrUpdateCloudMember(unitOfWork, mappedCloudMember);
    }

    private LocalMember PrepareLocalMember()
    {
        LocalMember mappedLocalMember = Mapper.Map<LocalMember>(Metadata.ApiMember);
        mappedLocalMember.ParentId = Metadata.LocalMemberParentId;
        mappedLocalMember.SubscriptionType = Metadata.LocalMemberSubscriptionType;
        MemberHashesInvalidator.InvalidateBeforeDownload(mappedLocalMember);
        return mappedLocalMember;
    }

    private void UpdateLocalParent(IUnitOfWork unitOfWork, LocalMember localParent)
    {
        unitOfWork.MemberGraph.Update(localParent);
        unitOfWork.LocalMemberRepository.Update(localParent);
    }

    private LocalMember PrepareLocalParent(IUnitOfWork unitOfWork)
    {
        // The parent is found by LocalMemberParentId, the same Id that PrepareLocalMember sets as
        // the file's ParentId.
        LocalMember localParent = unitOfWork.MemberGraph.GetLocalMemberById(Metadata.LocalMemberParentId);
        localParent.Luid = Metadata.LocalMemberParentLuid;
        MemberHashesInvalidator.InvalidateBeforeDownload(localParent);
        return localParent;
    }

    private CloudMember PrepareCloudMember()
    {
        CloudMember mappedCloudMember = Mapper.Map<CloudMember>(Metadata.ApiMember);
        // Download marks the transfer as in progress; on update this replaces any stored state,
        // unlike the folder merge, which keeps it.
        mappedCloudMember.PendingTransferState = PendingTransferState.Download;
        return mappedCloudMember;
    }


    private void InsertOrUpdateLocalMember(IUnitOfWork unitOfWork, LocalMember mappedLocalMember)
    {
        string localMemberPid = Metadata.ApiMember.Pid;
        // Local and cloud records are both matched by the API member's Pid.
        bool localMemberExists = unitOfWork.MemberGraph.ContainsLocalMemberByPid(localMemberPid);

        if (localMemberExists)
        {
            LocalMember localMember = unitOfWork.MemberGraph.GetLocalMemberByPid(localMemberPid);
            // Id and Luid come from the stored record so the update replaces it; every other field
            // comes from the mapped member.
            mappedLocalMember.Id = localMember.Id;
            mappedLocalMember.Luid = localMember.Luid;

            unitOfWork.MemberGraph.Update(mappedLocalMember);
            unitOfWork.LocalMemberRepository.Update(mappedLocalMember);
        }
        else
        {
            unitOfWork.LocalMemberRepository.Insert(mappedLocalMember);
            unitOfWork.MemberGraph.Insert(mappedLocalMember);
        }
    }

    private void InsertOrUpdateCloudMember(IUnitOfWork unitOfWork, CloudMember mappedCloudMember)
    {
        string localMemberPid = Metadata.ApiMember.Pid;
        bool cloudMemberExists = unitOfWork.MemberGraph.ContainsCloudMemberByPid(localMemberPid);

        if (cloudMemberExists)
        {
            CloudMember cloudMember = unitOfWork.MemberGraph.GetCloudMemberByPid(localMemberPid);
            mappedCloudMember.Id = cloudMember.Id;
            // DeletionPending comes from the stored record, so a pending deletion is not cleared
            // by the mapping.
            mappedCloudMember.DeletionPending = cloudMember.DeletionPending;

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
