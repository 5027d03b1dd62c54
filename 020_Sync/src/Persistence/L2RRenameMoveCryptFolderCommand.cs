/*
 * Updates an encrypted folder's records after a rename or move. Current overflow files are deleted
 * first. Next, the local folder and its key file are updated, and any new overflow file is
 * inserted under the folder and linked via OverflowId. Last, the cloud folder and cloud key file
 * are updated and any new cloud overflow file is inserted. All writes go to both a repository and
 * MemberGraph.
 */
using Common.DB.Models;
using Sync.Persistence.DataTransferObjects;

namespace Sync.Persistence;

public class L2RRenameMoveCryptFolderCommand : ISyncDataCommand
{
	public LocalMember CryptFolderLocalMember { get; set; } = null!;
	public CloudMember CryptFolderCloudMember { get; set; } = null!;
	public KeyFileMetadata KeyFileMetaData { get; set; } = null!;
	public OverflowFileMetadata OverflowFileMetadata { get; set; } = null!;

	public void Execute(IUnitOfWork unitOfWork)
	{
		// Deleting first means the old overflow file is gone before OverflowId is pointed at its
		// replacement.
		DeleteOverflowFileIfExists(unitOfWork);
		ExecuteLocalMember(unitOfWork);
		ExecuteCloudMember(unitOfWork);
	}

	private void DeleteOverflowFileIfExists(IUnitOfWork unitOfWork)
	{
		// Local and cloud overflow files are handled independently, and each deletion is skipped
		// when its value is null.
		if (OverflowFileMetadata.CurrentLocalOverflowFile != null)
		{
			LoadLocalMemberToBuffer(unitOfWork.MemberGraph, OverflowFileMetadata.CurrentLocalOverflowFile!.Id);
			DeleteLocalMember(unitOfWork, OverflowFileMetadata.CurrentLocalOverflowFile);
		}

		if (OverflowFileMetadata.CurrentCloudOverflowFile != null)
		{
			// The cloud overflow file is looked up by Id here, while its repository row is removed
			// by Pid in DeleteCloudMember.
			LoadCloudMemberToBuffer(unitOfWork.MemberGraph, OverflowFileMetadata.CurrentCloudOverflowFile!.Id);
			DeleteCloudMember(unitOfWork, OverflowFileMetadata.CurrentCloudOverflowFile);
		}
	}

	private void ExecuteLocalMember(IUnitOfWork unitOfWork)
	{
		// The folder is looked up before ProcessKeyFile and ProcessOverflowFileIfExists change its
		// KeyId and OverflowId.
		LoadLocalMemberToBuffer(unitOfWork.MemberGraph, CryptFolderLocalMember.Id);
		ProcessKeyFile(unitOfWork);
		ProcessOverflowFileIfExists(unitOfWork);
		PersistCryptFileMetaData(unitOfWork);
	}

	private void ProcessKeyFile(IUnitOfWork unitOfWork)
	{
		LoadLocalMemberToBuffer(unitOfWork.MemberGraph, KeyFileMetaData.LocalKeyFile.Id);
		LocalMember keyFile = KeyFileMetaData.LocalKeyFile;
		// The existing key file is moved inside the folder and updated, since it already exists
		// and needs no insert.
		KeyFileMetaData.LocalKeyFile.ParentId = CryptFolderLocalMember.Id;
		UpdateLocalMember(unitOfWork, keyFile);
		CryptFolderLocalMember.KeyId = keyFile.Id;
	}

	private void ProcessOverflowFileIfExists(IUnitOfWork unitOfWork)
	{
		LocalMember? overflowFile = OverflowFileMetadata.NewLocalOverflowFile;
		if (overflowFile != null)
		{
			// The new overflow file goes under the folder's Id. Its Id is read after Insert and
			// stored as OverflowId.
			overflowFile.ParentId = CryptFolderLocalMember.Id;
			InsertLocalMember(unitOfWork, overflowFile);
			CryptFolderLocalMember.OverflowId = overflowFile.Id;
		}
		else
		{
			// With no new overflow file, OverflowId becomes null, which drops the link to the
			// overflow file deleted earlier.
			CryptFolderLocalMember.OverflowId = null;
		}
	}

	private void PersistCryptFileMetaData(IUnitOfWork unitOfWork)
	{
		// This runs after both helpers, so the saved folder carries the updated KeyId and
		// OverflowId.
		UpdateLocalMember(unitOfWork, CryptFolderLocalMember);
	}

	private void ExecuteCloudMember(IUnitOfWork unitOfWork)
	{
		LoadCloudMemberToBuffer(unitOfWork.MemberGraph, CryptFolderCloudMember.Id);
		LoadCloudMemberToBuffer(unitOfWork.MemberGraph, KeyFileMetaData.CloudKeyFile.Id);
		UpdateCloudMember(unitOfWork, CryptFolderCloudMember);
		UpdateCloudMember(unitOfWork, KeyFileMetaData.CloudKeyFile);
		CloudMember? newOverflowFile = OverflowFileMetadata.NewCloudOverflowFile;
		if (newOverflowFile != null)
		{
			InsertCloudMember(unitOfWork, newOverflowFile);
		}
	}

	private void InsertLocalMember(IUnitOfWork unitOfWork, LocalMember localMember)
	{
		unitOfWork.LocalMemberRepository.Insert(localMember);
		unitOfWork.MemberGraph.Insert(localMember);
	}

	private void InsertCloudMember(IUnitOfWork unitOfWork, CloudMember cloudMember)
	{
		unitOfWork.CloudMemberRepository.Insert(cloudMember);
		unitOfWork.MemberGraph.Insert(cloudMember);
	}

	private void UpdateLocalMember(IUnitOfWork unitOfWork, LocalMember localMember)
	{
		unitOfWork.LocalMemberRepository.Update(localMember);
		unitOfWork.MemberGraph.Update(localMember);
	}

	private void UpdateCloudMember(IUnitOfWork unitOfWork, CloudMember cloudMember)
	{
		unitOfWork.CloudMemberRepository.Update(cloudMember);
		unitOfWork.MemberGraph.Update(cloudMember);
	}

	private void DeleteLocalMember(IUnitOfWork unitOfWork, LocalMember localMember)
	{
		// The member is removed from the graph first, then from the repository by Id.
		unitOfWork.MemberGraph.Delete(localMember);
		unitOfWork.LocalMemberRepository.DeleteById(localMember.Id);
	}

	private void DeleteCloudMember(IUnitOfWork unitOfWork, CloudMember cloudMember)
	{
		unitOfWork.MemberGraph.Delete(cloudMember);
		unitOfWork.CloudMemberRepository.DeleteByPid(cloudMember.Pid);
	}

	private static void LoadLocalMemberToBuffer(IMemberGraph memberGraph, long id)
	{
		memberGraph.GetLocalMemberById(id);
	}

	private static void LoadCloudMemberToBuffer(IMemberGraph memberGraph, long id)
	{
		memberGraph.GetCloudMemberById(id);
	}
}
