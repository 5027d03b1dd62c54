/*
 * Applies a remote rename or move to a stored plain folder. The local and cloud members are loaded
 * by the changeset ids, and the local member receives the new name, hashes, parent and
 * subscription type. The local member then passes through InvalidateBeforeAddingChildren before it
 * is saved. The cloud member gets its name, parent Pid, Nhash and Mhash.
 */
using Common.DB.Models.BaseModels;
using Sync.Persistence.DataTransferObjects;
using Sync.SyncEngine;

namespace Sync.Persistence;

public class R2LRenameMovePlainFolderCommand : ISyncDataCommand
{
    public MetadataForR2LMove MetadataChangeset { get; set; }
    /// <summary>
    /// Must be set before Execute; it is used on every call.
    /// </summary>
    public IMemberHashesInvalidator MemberHashesInvalidator { get; set; } = null!;

    public void Execute(IUnitOfWork unitOfWork)
    {
        var localMember = unitOfWork.MemberGraph.GetLocalMemberById(MetadataChangeset.UpdatedLocalMemberId);
        var cloudMember = unitOfWork.MemberGraph.GetCloudMemberById(MetadataChangeset.UpdatedCloudMemberId);

        ApplyUpdatedValues(localMember);
        // Invalidation runs after ApplyUpdatedValues, so any hash the invalidator changes is not
        // overwritten by the Mhash copied from the changeset.
        InvalidateLocalFolderHashes(localMember);

        SaveLocalMember(unitOfWork, localMember);
        // The cloud side receives the changeset hashes as given and is not passed through the
        // invalidator.
        UpdateCloudMember(unitOfWork, cloudMember);
    }

    private static void SaveLocalMember(IUnitOfWork unitOfWork, Common.DB.Models.LocalMember localMember)
    {
        unitOfWork.MemberGraph.Update(localMember);
        unitOfWork.LocalMemberRepository.Update(localMember);
    }

    private void InvalidateLocalFolderHashes(BaseMember localMember)
    {
        MemberHashesInvalidator.InvalidateBeforeAddingChildren(localMember);
    }

    private void UpdateCloudMember(IUnitOfWork unitOfWork, Common.DB.Models.CloudMember cloudMember)
    {
        cloudMember.Name = MetadataChangeset.UpdatedCloudMemberName;
        cloudMember.ParentPid = MetadataChangeset.UpdatedCloudMemberParentPid;
        cloudMember.Nhash = MetadataChangeset.UpdatedCloudMemberNhash;
        cloudMember.Mhash = MetadataChangeset.UpdatedCloudMemberMhash;
        unitOfWork.MemberGraph.Update(cloudMember);
        unitOfWork.CloudMemberRepository.Update(cloudMember);
    }

    private void ApplyUpdatedValues(Common.DB.Models.LocalMember localMember)
    {
        localMember.Name = MetadataChangeset.UpdatedLocalMemberName;
        localMember.Nhash = MetadataChangeset.UpdatedLocalMemberNhash;
        localMember.Mhash = MetadataChangeset.UpdatedLocalMemberMhash;
        localMember.ParentId = MetadataChangeset.UpdatedLocalMemberParentId;
        localMember.SubscriptionType = MetadataChangeset.UpdatedLocalMemberSubscriptionType;
    }
}
