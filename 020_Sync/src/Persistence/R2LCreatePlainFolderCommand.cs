/*
 * Records a folder that arrived from the remote side as both a local and a cloud member within one
 * unit of work. Execute maps the same API member twice through AutoMapper: once into a local
 * member placed under the given parent with its subscription type, and once into a cloud member.
 * When a parent LUID is supplied, the stored local parent first receives that LUID and has its
 * hashes invalidated. Each new member is then updated in place if the member graph already holds
 * one with the same Pid, or inserted otherwise. Every write goes to both the graph and the
 * matching repository.
 */
using AutoMapper;
using Sync.Persistence.DataTransferObjects;
using Sync.SyncEngine;

namespace Sync.Persistence;

public class R2LCreatePlainFolderCommand : ISyncDataCommand
{
    public MetadataForR2LCreate Metadata { get; set; }
    /// <summary>
    /// Must be assigned before Execute runs; the null! initializer only silences the nullable
    /// warning.
    /// </summary>
    public IMemberHashesInvalidator MemberHashesInvalidator { get; set; } = null!;
    public IMapper Mapper { get; set; } = null!;

    public void Execute(IUnitOfWork unitOfWork)
    {
        var mappedLocalMember = PrepareLocalMember();
        var mappedCloudMember = PrepareCloudMember();

        // The parent row is touched only when a LUID for it is known; with a null LUID the stored
        // parent is left unchanged.
        if (Metadata.LocalMemberParentLuid != null)
        {
            var localParent = PrepareLocalParent(unitOfWork);
            UpdateLocalParent(unitOfWork, localParent);
        }

        InsertOrUpdateLocalMember(unitOfWork, mappedLocalMember);
        InsertOrUpdateCloudMember(unitOfWork, mappedCloudMember);
    }

    private Common.DB.Models.LocalMember PrepareLocalMember()
    {
        var mappedLocalMember = Mapper.Map<Common.DB.Models.LocalMember>(Metadata.ApiMember);
        mappedLocalMember.ParentId = Metadata.LocalMemberParentId;
        mappedLocalMember.SubscriptionType = Metadata.LocalMemberSubscriptionType;
        // Invalidation runs on the mapped object before any write, so whatever it changes is part
        // of the row that is inserted or updated.
        MemberHashesInvalidator.InvalidateBeforeAddingChildren(mappedLocalMember);
        return mappedLocalMember;
    }

    private Common.DB.Models.LocalMember PrepareLocalParent(IUnitOfWork unitOfWork)
    {
        // The parent is looked up with no Contains check, so LocalMemberParentId must refer to a
        // member already in the graph.
        var localParent = unitOfWork.MemberGraph.GetLocalMemberById(Metadata.LocalMemberParentId);
        localParent.Luid = Metadata.LocalMemberParentLuid;
        MemberHashesInvalidator.InvalidateBeforeDownload(localParent);
        return localParent;
    }

    private Common.DB.Models.CloudMember PrepareCloudMember()
    {
        return Mapper.Map<Common.DB.Models.CloudMember>(Metadata.ApiMember);
    }

    private void UpdateLocalParent(IUnitOfWork unitOfWork, Common.DB.Models.LocalMember localParent)
    {
        unitOfWork.MemberGraph.Update(localParent);
        unitOfWork.LocalMemberRepository.Update(localParent);
    }

    private void InsertOrUpdateLocalMember(IUnitOfWork unitOfWork, Common.DB.Models.LocalMember mappedLocalMember)
    {
        var existingPid = Metadata.ApiMember.Pid;

        if (unitOfWork.MemberGraph.ContainsLocalMemberByPid(existingPid))
        {
            var existingLocal = unitOfWork.MemberGraph.GetLocalMemberByPid(existingPid);
            // Id and Luid come from the existing row, so the update targets that row and keeps its
            // local identifier rather than the values the mapping produced.
            mappedLocalMember.Id = existingLocal.Id;
            mappedLocalMember.Luid = existingLocal.Luid;
            unitOfWork.MemberGraph.Update(mappedLocalMember);
            unitOfWork.LocalMemberRepository.Update(mappedLocalMember);
        }
        else
        {
            unitOfWork.LocalMemberRepository.Insert(mappedLocalMember);
            unitOfWork.MemberGraph.Insert(mappedLocalMember);
        }
    }

    private void InsertOrUpdateCloudMember(IUnitOfWork unitOfWork, Common.DB.Models.CloudMember mappedCloudMember)
    {
        var existingPid = Metadata.ApiMember.Pid;

        if (unitOfWork.MemberGraph.ContainsCloudMemberByPid(existingPid))
        {
            var existingCloud = unitOfWork.MemberGraph.GetCloudMemberByPid(existingPid);

            mappedCloudMember.Id = existingCloud.Id;
            // DeletionPending and PendingTransferState are carried over from the stored cloud row,
            // because the freshly mapped member holds only API data.
            mappedCloudMember.DeletionPending = existingCloud.DeletionPending;
            mappedCloudMember.PendingTransferState = existingCloud.PendingTransferState;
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
