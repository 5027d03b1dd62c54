/*
 * Re-links an encrypted container and its existing key file after a rename or move. It only
 * updates records and inserts or deletes nothing. All four members are looked up in MemberGraph
 * first, then the local key file and container are linked to each other, and finally both local
 * and both cloud members are updated in their repositories and in the graph.
 */
using Common.DB.Models;
using Sync.Persistence.DataTransferObjects;

namespace Sync.Persistence;

public class L2RRenameMoveCryptContainerCommand : ISyncDataCommand
{
	public LocalMember LocalContainer { get; set; } = null!;
	public CloudMember CloudContainer { get; set; } = null!;
	public KeyFileMetadata KeyFileMetaData { get; set; } = null!;

	public void Execute(IUnitOfWork unitOfWork)
	{
		LoadAllMemberInBuffer(unitOfWork);
		ConnectContainerWithKeyFile(LocalContainer, KeyFileMetaData.LocalKeyFile);
		PersistMetaData(unitOfWork);
	}

	/// <summary>
	/// The results are discarded; each member is looked up by Id before any of them is modified or
	/// updated.
	/// </summary>
	private void LoadAllMemberInBuffer(IUnitOfWork unitOfWork)
	{
		unitOfWork.MemberGraph.GetLocalMemberById(LocalContainer.Id);
		unitOfWork.MemberGraph.GetCloudMemberById(CloudContainer.Id);
		unitOfWork.MemberGraph.GetLocalMemberById(KeyFileMetaData.LocalKeyFile.Id);
		unitOfWork.MemberGraph.GetCloudMemberById(KeyFileMetaData.CloudKeyFile.Id);
	}

	private void ConnectContainerWithKeyFile(LocalMember container, LocalMember keyFile)
	{
		// Sets the links in both directions: the key file moves under the container, and the
		// container's KeyId points to the key file.
		keyFile.ParentId = container.Id;
		container.KeyId = keyFile.Id;
	}

	private void PersistMetaData(IUnitOfWork unitOfWork)
	{
		// The local container and key file are saved first, then the cloud container and cloud key
		// file.
		UpdateLocalMember(unitOfWork, LocalContainer);
		UpdateLocalMember(unitOfWork, KeyFileMetaData.LocalKeyFile);
		UpdateCloudMember(unitOfWork, CloudContainer);
		UpdateCloudMember(unitOfWork, KeyFileMetaData.CloudKeyFile);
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
}
