/*
 * Saves an existing local member and inserts its new cloud counterpart, with no key or overflow
 * files involved. Each change is written to both a repository and MemberGraph, and the local
 * update runs before the cloud insert.
 */
using Common.DB.Models;

namespace Sync.Persistence;

public class L2RCreatePlainElementCommand : ISyncDataCommand
{
	public LocalMember LocalMember { get; set; } = null!;
	public CloudMember CloudMember { get; set; } = null!;

	public void Execute(IUnitOfWork unitOfWork)
	{
		UpdateLocalMember(unitOfWork);
		InsertCloudMember(unitOfWork);
	}

	private void UpdateLocalMember(IUnitOfWork unitOfWork)
	{
		// The lookup result is discarded; the member is fetched by Id before the repository and
		// graph updates.
		LoadLocalMember(unitOfWork);
		unitOfWork.LocalMemberRepository.Update(LocalMember);
		unitOfWork.MemberGraph.Update(LocalMember);
	}

	private void LoadLocalMember(IUnitOfWork unitOfWork)
	{
		unitOfWork.MemberGraph.GetLocalMemberById(LocalMember.Id);
	}

	private void InsertCloudMember(IUnitOfWork unitOfWork)
	{
		unitOfWork.CloudMemberRepository.Insert(CloudMember);
		unitOfWork.MemberGraph.Insert(CloudMember);
	}
}
