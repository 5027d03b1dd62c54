/*
 * Persists an encrypted folder that has a new cloud counterpart, along with its key file and an
 * optional overflow file. The key file and any new overflow file are inserted as children of the
 * folder, because their ParentId is the folder's Id. KeyId and OverflowId are set before the
 * folder member is saved. The cloud folder, the cloud key file and any new cloud overflow file are
 * then inserted. Each write goes to both a repository and MemberGraph.
 */
using Common.DB.Models;
using Sync.Persistence.DataTransferObjects;

namespace Sync.Persistence;

public class L2RCreateCryptFolderCommand : ISyncDataCommand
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
		// These helpers must run before the Update calls below, since they set KeyId and
		// OverflowId on the folder member.
		ProcessKeyFile(unitOfWork);
		ProcessOverflowFile(unitOfWork);
		LoadLocalMember(unitOfWork);
		unitOfWork.MemberGraph.Update(LocalMember);
		unitOfWork.LocalMemberRepository.Update(LocalMember);
	}

	private void LoadLocalMember(IUnitOfWork unitOfWork)
	{
		// The returned member is discarded; only the lookup by Id is needed here.
		unitOfWork.MemberGraph.GetLocalMemberById(LocalMember.Id);
	}

	private void ExecuteCloudMember(IUnitOfWork unitOfWork)
	{
		Insert(unitOfWork, CloudMember);
		Insert(unitOfWork, KeyMetadata.CloudKeyFile);
		CloudMember? newOverflowFile = OverflowMetadata.NewCloudOverflowFile;
		if (newOverflowFile != null)
		{
			Insert(unitOfWork, newOverflowFile);
		}
	}

	private void ProcessKeyFile(IUnitOfWork unitOfWork)
	{
		LocalMember keyFile = KeyMetadata.LocalKeyFile;
		// The key file is placed inside the folder itself, whereas the file command uses the
		// file's ParentId.
		keyFile.ParentId = LocalMember.Id;
		Insert(unitOfWork, keyFile);
		LocalMember.KeyId = keyFile.Id;
	}

	private void ProcessOverflowFile(IUnitOfWork unitOfWork)
	{
		LocalMember? overflowFile = OverflowMetadata.NewLocalOverflowFile;
		if (overflowFile != null)
		{
			// The overflow file also goes under the folder's Id. Its Id is read after Insert, when
			// it is assigned to OverflowId.
			overflowFile.ParentId = LocalMember.Id;
			Insert(unitOfWork, overflowFile);
			LocalMember.OverflowId = overflowFile.Id;
		}
		else
		{
			// With no new overflow file, OverflowId is cleared, so no earlier link is saved.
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
