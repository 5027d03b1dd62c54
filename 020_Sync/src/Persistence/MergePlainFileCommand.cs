/*
 * Merges a plain file's current API data into its existing records. The local member is rebuilt
 * from the API member while keeping its Id and Luid, and it takes its parent and subscription type
 * from the metadata. A cloud member is also mapped from the API data; it updates the cloud record
 * with the existing local member's Pid if the graph has one, and is inserted otherwise. Mapper
 * must be set before Execute.
 */
using AutoMapper;
using Common.DB.Models;
using Sync.Persistence.DataTransferObjects;

namespace Sync.Persistence;

public class MergePlainFileCommand : ISyncDataCommand
{
	public MetadataForMerge Metadata { get; set; }
	public IMapper Mapper { get; set; } = null!;

	public void Execute(IUnitOfWork unitOfWork)
	{
		LocalMember existingLocalMember = unitOfWork.MemberGraph.GetLocalMemberById(Metadata.LocalMemberId);
		// Mapper.Map creates a new LocalMember, so existingLocalMember keeps its own Pid, which is
		// used below to find the cloud record.
		LocalMember localMember = PrepareLocalMember(existingLocalMember);
		CloudMember cloudMember = PrepareCloudMember();

		UpdateLocalMember(unitOfWork, localMember);
		InsertOrUpdateCloudMember(unitOfWork, cloudMember, existingLocalMember.Pid);
	}

	private LocalMember PrepareLocalMember(LocalMember existingLocalMember)
	{
		LocalMember localMemberFromApiMember = Mapper.Map<LocalMember>(Metadata.ApiMember);
		localMemberFromApiMember.ParentId = Metadata.LocalMemberParentId;
		localMemberFromApiMember.SubscriptionType = Metadata.LocalMemberSubscriptionType;
		// Id and Luid are taken from the existing member so that the update replaces that record
		// rather than describing a new one.
		localMemberFromApiMember.Id = existingLocalMember.Id;
		localMemberFromApiMember.Luid = existingLocalMember.Luid;

		return localMemberFromApiMember;
	}

	private CloudMember PrepareCloudMember()
	{
		return Mapper.Map<CloudMember>(Metadata.ApiMember);
	}

	private static void UpdateLocalMember(IUnitOfWork unitOfWork, LocalMember localMember)
	{
		unitOfWork.MemberGraph.Update(localMember);
		unitOfWork.LocalMemberRepository.Update(localMember);
	}

	private static void InsertOrUpdateCloudMember(IUnitOfWork unitOfWork, CloudMember mappedCloudMember,
		string existingLocalMemberPid)
	{
		if (unitOfWork.MemberGraph.ContainsCloudMemberByPid(existingLocalMemberPid))
		{
			CloudMember existingCloudMember =
				unitOfWork.MemberGraph.GetCloudMemberByPid(existingLocalMemberPid);
			// The mapped member takes the existing Id, DeletionPending and PendingTransferState,
			// so these values survive the merge instead of coming from the API mapping.
			mappedCloudMember.Id = existingCloudMember.Id;
			mappedCloudMember.DeletionPending = existingCloudMember.DeletionPending;
			mappedCloudMember.PendingTransferState = existingCloudMember.PendingTransferState;
			unitOfWork.MemberGraph.Update(mappedCloudMember);
			unitOfWork.CloudMemberRepository.Update(mappedCloudMember);
		}
		else
		{
			// When no cloud member has this Pid, the mapped one is inserted as it stands, with
			// whatever values the mapping gave it.
			unitOfWork.CloudMemberRepository.Insert(mappedCloudMember);
			unitOfWork.MemberGraph.Insert(mappedCloudMember);
		}
	}
}
