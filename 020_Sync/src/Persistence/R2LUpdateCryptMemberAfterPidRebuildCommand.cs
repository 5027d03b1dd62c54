/*
 * Stores a crypt member after its Pids have been rebuilt. For the overflow file (when present),
 * then the key file, then the main member, the supplied local member is updated and the supplied
 * cloud member is inserted as a new row. Both the graph and the repositories receive each write.
 */
using Common.DB.Models;
using Sync.Persistence.DataTransferObjects;

namespace Sync.Persistence;

public class R2LUpdateCryptMemberAfterPidRebuildCommand : ISyncDataCommand
{
    public LocalMember LocalMember { get; set; } = null!;
    public CloudMember CloudMember { get; set; } = null!;
    public KeyFileMetadata KeyMetadata { get; set; } = null!;
    public OverflowFileMetadata OverflowMetadata { get; set; } = null!;

    public void Execute(IUnitOfWork unitOfWork)
    {
        // Overflow handling depends only on the local overflow file; when it is present, the cloud
        // overflow file is assumed to be non-null as well.
        if (OverflowMetadata.CurrentLocalOverflowFile != null)
        {
            UpdateOverflowMetadata(unitOfWork);
        }

        UpdateKeyMetadata(unitOfWork);
        UpdateMainMember(unitOfWork);
    }

    private void UpdateOverflowMetadata(IUnitOfWork unitOfWork)
    {
        Update(unitOfWork, OverflowMetadata.CurrentLocalOverflowFile!);
        Insert(unitOfWork, OverflowMetadata.CurrentCloudOverflowFile!);
    }

    private void UpdateKeyMetadata(IUnitOfWork unitOfWork)
    {
        Update(unitOfWork, KeyMetadata.LocalKeyFile);
        Insert(unitOfWork, KeyMetadata.CloudKeyFile);
    }

    private void UpdateMainMember(IUnitOfWork unitOfWork)
    {
        Update(unitOfWork, LocalMember);
        Insert(unitOfWork, CloudMember);
    }

    private static void Update(IUnitOfWork unitOfWork, LocalMember localMember)
    {
        LoadLocalMember(unitOfWork, localMember);
        unitOfWork.MemberGraph.Update(localMember);
        unitOfWork.LocalMemberRepository.Update(localMember);
    }

    private static void Insert(IUnitOfWork unitOfWork, CloudMember cloudMember)
    {
        // The cloud side is always inserted, never updated, and no existing cloud member is looked
        // up before the insert.
        unitOfWork.CloudMemberRepository.Insert(cloudMember);
        unitOfWork.MemberGraph.Insert(cloudMember);
    }
    
    private static void LoadLocalMember(IUnitOfWork unitOfWork, LocalMember localMember)
    {
        // The fetched object is discarded; the updates that follow work on the passed-in instance,
        // not on the one the graph returns.
        _ = unitOfWork.MemberGraph.GetLocalMemberById(localMember.Id);
    }
}
