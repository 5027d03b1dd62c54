/*
 * Persists an encrypted file that has a new cloud counterpart, along with its key file and an
 * optional overflow file. On the local side, the key file and any new overflow file are inserted
 * next to the crypt file, in the same parent. The member's KeyId and OverflowId are pointed at
 * them before the member is saved. On the cloud side, the cloud member, the cloud key file and any
 * new cloud overflow file are inserted. Every insert and update goes to both a repository and
 * MemberGraph.
 */
using Common.DB.Models;
using Sync.Persistence.DataTransferObjects;

namespace Sync.Persistence;

public class L2RCreateCryptFileCommand : ISyncDataCommand
{
	public LocalMember LocalMember { get; set; } = null!;
	public CloudMember CloudMember { get; set; } = null!;
	public KeyFileMetadata KeyMetadata { get; set; } = null!;
	public OverflowFileMetadata OverflowMetadata { get; set; } = null!;

	public void Execute(IUnitOfWork unitOfWork)
	{
		ExecuteLocalMember(unitOfWork);
		ExecuteCloudMember(unitOfWork);
	}

	private void ExecuteLocalMember(IUnitOfWork unitOfWork)
	{
		// Both helpers run before the member is saved, because they set KeyId and OverflowId on
		// it.
		ProcessKeyFile(unitOfWork);
		ProcessOverflowFile(unitOfWork);
		LoadLocalMember(unitOfWork);
		unitOfWork.MemberGraph.Update(LocalMember);
		unitOfWork.LocalMemberRepository.Update(LocalMember);
	}

	private void LoadLocalMember(IUnitOfWork unitOfWork)
	{
		// The result is discarded; only the lookup of the member by Id is needed before it is
		// updated.
		unitOfWork.MemberGraph.GetLocalMemberById(LocalMember.Id);
	}

	private void ExecuteCloudMember(IUnitOfWork unitOfWork)
	{
		Insert(unitOfWork, CloudMember);
		Insert(unitOfWork, KeyMetadata.CloudKeyFile);
		CloudMember? newOverflowFile = OverflowMetadata.NewCloudOverflowFile;
		// The cloud overflow file is checked for null on its own, independent of the local one in
		// ProcessOverflowFile.
		if (newOverflowFile != null)
		{
			Insert(unitOfWork, newOverflowFile);
		}
	}

	private void ProcessKeyFile(IUnitOfWork unitOfWork)
	{
		LocalMember keyFile = KeyMetadata.LocalKeyFile;
		// The key file shares the crypt file's ParentId, so it becomes a sibling rather than a
		// child.
		keyFile.ParentId = LocalMember.ParentId;
		Insert(unitOfWork, keyFile);
		// This is read after Insert, so KeyId takes the Id the key file holds once inserted.
		LocalMember.KeyId = keyFile.Id;
	}

	private void ProcessOverflowFile(IUnitOfWork unitOfWork)
	{
		LocalMember? overflowFile = OverflowMetadata.NewLocalOverflowFile;
		if (overflowFile != null)
		{
			overflowFile.ParentId = LocalMember.ParentId;
			Insert(unitOfWork, overflowFile);
			LocalMember.OverflowId = overflowFile.Id;
		}
		else
		{
			// When there is no new overflow file, OverflowId is set to null, so any value already
			// on the incoming member is not persisted.
			LocalMember.OverflowId = null;
		}
	}

	private static void Insert(IUnitOfWork unitOfWork, LocalMember localMember)
	{
		unitOfWork.LocalMemberRepository.Insert(localMember);
		unitOfWork.MemberGraph.Insert(localMember);
	}

	private static void Insert(IUnitOfWork unitOfWork, CloudMember cloudMember)
	{
		unitOfWork.CloudMemberRepository.Insert(cloudMember);
		unitOfWork.MemberGraph.Insert(cloudMember);
	}
}
