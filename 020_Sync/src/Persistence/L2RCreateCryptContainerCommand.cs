/*
 * Persists a local member that now has a cloud counterpart stored as an encrypted container,
 * together with the container's key file. Execute inserts the local key file beneath the member,
 * links it through KeyId and saves the member. It then inserts the cloud member and the cloud key
 * file, and finally removes any CryptContainer record sharing the member's Luid. Each change is
 * written both to a repository and to MemberGraph.
 */
using Common.DB.Models;
using Sync.Persistence.DataTransferObjects;

namespace Sync.Persistence;

public class L2RCreateCryptContainerCommand : ISyncDataCommand
{
	public LocalMember LocalMember { get; set; } = null!;
	public CloudMember CloudMember { get; set; } = null!;
	public KeyFileMetadata KeyMetadata { get; set; } = null!;

	public void Execute(IUnitOfWork unitOfWork)
	{
		ExecuteLocalMember(unitOfWork);
		ExecuteCloudMember(unitOfWork);
		DeleteContainerFromContainerRepository(unitOfWork);
	}

	private void ExecuteLocalMember(IUnitOfWork unitOfWork)
	{
		// The key file must be inserted before the member is saved, because the save carries the
		// KeyId set from it.
		ProcessKeyFile(unitOfWork);
		LoadLocalMember(unitOfWork);
		unitOfWork.MemberGraph.Update(LocalMember);
		unitOfWork.LocalMemberRepository.Update(LocalMember);
	}

	private void LoadLocalMember(IUnitOfWork unitOfWork)
	{
		// The returned member is discarded; only the lookup matters, and it runs before the Update
		// calls that follow.
		unitOfWork.MemberGraph.GetLocalMemberById(LocalMember.Id);
	}

	private void ExecuteCloudMember(IUnitOfWork unitOfWork)
	{
		Insert(unitOfWork, CloudMember);
		Insert(unitOfWork, KeyMetadata.CloudKeyFile);
	}

	private void ProcessKeyFile(IUnitOfWork unitOfWork)
	{
		LocalMember keyFile = KeyMetadata.LocalKeyFile;
		// The key file goes inside the member itself, because its ParentId is the member's own Id.
		keyFile.ParentId = LocalMember.Id;
		Insert(unitOfWork, keyFile);
		// KeyId is read after Insert, so it takes whatever Id the key file holds once inserted.
		LocalMember.KeyId = keyFile.Id;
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

	private void DeleteContainerFromContainerRepository(IUnitOfWork unitOfWork)
	{
		// When no CryptContainer has this Luid, nothing is deleted and Execute still completes.
		if (unitOfWork.MemberGraph.ContainsContainerByLuid(LocalMember.Luid))
		{
			CryptContainer container = unitOfWork.MemberGraph.GetContainerByLuid(LocalMember.Luid);
			unitOfWork.MemberGraph.Delete(container);
			unitOfWork.ContainerRepository.Delete(container);
		}
	}
}
