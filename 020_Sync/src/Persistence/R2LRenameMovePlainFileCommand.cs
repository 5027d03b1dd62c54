/*
 * Applies a remote rename or move to an already stored plain file. The local and cloud members are
 * looked up by the ids in the changeset. Each receives its new name, parent, Nhash and Mhash, and
 * the local member also receives its subscription type. Both are then written to the graph and
 * their repositories. No hash invalidation is done here.
 */
using Sync.Persistence.DataTransferObjects;

namespace Sync.Persistence;

public class R2LRenameMovePlainFileCommand : ISyncDataCommand
{
    public MetadataForR2LMove MetadataChangeset { get; set; }

    public void Execute(IUnitOfWork unitOfWork)
    {
        // Both ids must already be in the graph; neither lookup is guarded by a Contains check.
        var localMember = unitOfWork.MemberGraph.GetLocalMemberById(MetadataChangeset.UpdatedLocalMemberId);
        var cloudMember = unitOfWork.MemberGraph.GetCloudMemberById(MetadataChangeset.UpdatedCloudMemberId);

        UpdateLocalMember(unitOfWork, localMember);
        UpdateCloudMember(unitOfWork, cloudMember);
    }

    private void UpdateCloudMember(IUnitOfWork unitOfWork, Common.DB.Models.CloudMember cloudMember)
    {
        cloudMember.Name = MetadataChangeset.UpdatedCloudMemberName;
        // The cloud parent is addressed by Pid, while the local parent is addressed by numeric id
        // in UpdateLocalMember.
        cloudMember.ParentPid = MetadataChangeset.UpdatedCloudMemberParentPid;
        cloudMember.Nhash = MetadataChangeset.UpdatedCloudMemberNhash;
        cloudMember.Mhash = MetadataChangeset.UpdatedCloudMemberMhash;
        unitOfWork.MemberGraph.Update(cloudMember);
        unitOfWork.CloudMemberRepository.Update(cloudMember);
    }


    private void UpdateLocalMember(IUnitOfWork unitOfWork, Common.DB.Models.LocalMember localMember)
    {
        localMember.Name = MetadataChangeset.UpdatedLocalMemberName;
        localMember.Nhash = MetadataChangeset.UpdatedLocalMemberNhash;
        localMember.Mhash = MetadataChangeset.UpdatedLocalMemberMhash;
        localMember.ParentId = MetadataChangeset.UpdatedLocalMemberParentId;
        localMember.SubscriptionType = MetadataChangeset.UpdatedLocalMemberSubscriptionType;
        unitOfWork.MemberGraph.Update(localMember);
        unitOfWork.LocalMemberRepository.Update(localMember);
    }
}
