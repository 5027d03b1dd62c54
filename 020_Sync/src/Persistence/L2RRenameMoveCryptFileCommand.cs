/*
 * Updates an encrypted file's records after a rename or move. Execute removes any current overflow
 * files, then updates the local crypt file and key file. Where a new overflow file is given, it
 * inserts it and links it through OverflowId. Afterwards it updates the cloud crypt file and cloud
 * key file and inserts any new cloud overflow file. For example, with current overflow O1 and new
 * overflow O2, O1 is deleted locally and in the cloud, O2 is inserted, and OverflowId becomes O2's
 * Id.
 */
using Common.DB.Models;
using Sync.Persistence.DataTransferObjects;

namespace Sync.Persistence;

public class L2RRenameMoveCryptFileCommand : ISyncDataCommand
{
	public LocalMember CryptFileLocalMember { get; set; } = null!;
	public CloudMember CryptFileCloudMember { get; set; } = null!;
	public KeyFileMetadata KeyFileMetaData { get; set; } = null!;
	public OverflowFileMetadata OverflowFileMetadata { get; set; } = null!;

	public void Execute(IUnitOfWork unitOfWork)
	{
		// Old overflow files are removed before the new ones are inserted, so at no point are both
		// linked at once.
		DeleteOverflowFileIfExists(unitOfWork);
		ExecuteLocalMember(unitOfWork);
		ExecuteCloudMember(unitOfWork);
	}

	private void DeleteOverflowFileIfExists(IUnitOfWork unitOfWork)
	{
		// The local and cloud overflow files are checked separately, so either one can be deleted
		// without the other.
		if (OverflowFileMetadata.CurrentLocalOverflowFile != null)
		{
			LoadOverFlowFileLocalMember(unitOfWork.MemberGraph);
			DeleteLocalMember(unitOfWork, OverflowFileMetadata.CurrentLocalOverflowFile);
		}

		if (OverflowFileMetadata.CurrentCloudOverflowFile != null)
		{
			LoadOverFlowFileCloudMember(unitOfWork.MemberGraph);
			DeleteCloudMember(unitOfWork, OverflowFileMetadata.CurrentCloudOverflowFile);
		}
	}

	private void ExecuteLocalMember(IUnitOfWork unitOfWork)
	{
		// The crypt file is looked up first, then its key file. Both are looked up by Id before
		// being modified.
		LoadCryptFileLocalMember(unitOfWork.MemberGraph);
		ProcessKeyFile(unitOfWork);
		ProcessOverflowFileIfExists(unitOfWork);
		PersistCryptFileMetaData(unitOfWork);
	}

	private void ProcessKeyFile(IUnitOfWork unitOfWork)
	{
		LoadKeyFileLocalMember(unitOfWork.MemberGraph);
		LocalMember keyFile = KeyFileMetaData.LocalKeyFile;
		// The existing key file is moved to the crypt file's parent as a sibling. It is updated,
		// not inserted, since it already exists.
		KeyFileMetaData.LocalKeyFile.ParentId = CryptFileLocalMember.ParentId;
		UpdateLocalMember(unitOfWork, keyFile);
		CryptFileLocalMember.KeyId = keyFile.Id;
	}

	private void ProcessOverflowFileIfExists(IUnitOfWork unitOfWork)
	{
		// The new overflow file is inserted next to the crypt file. With none given, OverflowId is
		// set to null, so the link to the deleted file is not kept.
		LocalMember? overflowFile = OverflowFileMetadata.NewLocalOverflowFile;
		if (overflowFile != null)
		{
			overflowFile.ParentId = CryptFileLocalMember.ParentId;
			InsertLocalMember(unitOfWork, overflowFile);
			CryptFileLocalMember.OverflowId = overflowFile.Id;
		}
		else
		{
			CryptFileLocalMember.OverflowId = null;
		}
	}

	private void PersistCryptFileMetaData(IUnitOfWork unitOfWork)
	{
		// This runs last on the local side, so it stores the KeyId and OverflowId set above.
		UpdateLocalMember(unitOfWork, CryptFileLocalMember);
	}

	private void ExecuteCloudMember(IUnitOfWork unitOfWork)
	{
		// Both cloud members are looked up by Id before being updated. The new overflow file is
		// inserted only if present.
		LoadCryptFileCloudMember(unitOfWork.MemberGraph);
		LoadKeyFileCloudMember(unitOfWork.MemberGraph);
		UpdateCloudMember(unitOfWork, CryptFileCloudMember);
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
		// The cloud record is removed from the repository by Pid, not by Id.
		unitOfWork.CloudMemberRepository.DeleteByPid(cloudMember.Pid);
	}

	private void LoadOverFlowFileLocalMember(IMemberGraph memberGraph)
	{
		// The null-forgiving operator relies on the caller having already checked
		// CurrentLocalOverflowFile for null.
		memberGraph.GetLocalMemberById(OverflowFileMetadata.CurrentLocalOverflowFile!.Id);
	}

	private void LoadOverFlowFileCloudMember(IMemberGraph memberGraph)
	{
		// The cloud overflow file is looked up by Pid, the same key that is used to delete it.
		memberGraph.GetCloudMemberByPid(OverflowFileMetadata.CurrentCloudOverflowFile!.Pid);
	}

	private void LoadCryptFileLocalMember(IMemberGraph memberGraph)
	{
		memberGraph.GetLocalMemberById(CryptFileLocalMember.Id);
	}

	private void LoadCryptFileCloudMember(IMemberGraph memberGraph)
	{
		memberGraph.GetCloudMemberById(CryptFileCloudMember.Id);
	}

	private void LoadKeyFileLocalMember(IMemberGraph memberGraph)
	{
		memberGraph.GetLocalMemberById(KeyFileMetaData.LocalKeyFile.Id);
	}

	private void LoadKeyFileCloudMember(IMemberGraph memberGraph)
	{
		memberGraph.GetCloudMemberById(KeyFileMetaData.CloudKeyFile.Id);
	}
}
