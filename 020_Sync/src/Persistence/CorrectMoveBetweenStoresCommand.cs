/*
 * Appends the _MovedToNewStore suffix to the Luid of stored local members that share a Luid with
 * members listed for insert or update in SyncPreparationData. Only members with a ParentId are
 * renamed. Inserts rename every matching stored row. Updates skip the rows whose Id is itself
 * being updated, so only other rows holding that Luid change.
 */
using Common.DB.Models;
using Sync.Persistence.DataTransferObjects;
using System.Collections.Generic;
using System.Linq;

namespace Sync.Persistence;

public class CorrectMoveBetweenStoresCommand : ISyncDataCommand
{
    public const string MovedToNewStore = @"_MovedToNewStore";
    public SyncPreparationData SyncPreparationData { get; init; }

    public void Execute(IUnitOfWork unitOfWork)
    {
        var luidsInserted = SyncPreparationData.LocalMembersToInsert.Select(x => x.Luid);
        var luidsUpdated = SyncPreparationData.LocalMembersToUpdate.Select(x => x.Luid);
        // The Ids of the members being updated; CorrectUpdates uses them to leave those very rows
        // untouched.
        var idHash = SyncPreparationData.LocalMembersToUpdate.Select(x => x.Id).ToHashSet();
        CorrectCreates(luidsInserted, unitOfWork);
        CorrectUpdates(luidsUpdated, idHash, unitOfWork);
    }

    private static void CorrectUpdates(IEnumerable<string> luids, IReadOnlySet<long> idHash,
        IUnitOfWork unitOfWork)
    {
        // The Where and Select run lazily; the ToList below forces the lookup and the in-place
        // Luid change before UpdateAll receives the members.
        var members = unitOfWork.LocalMemberRepository.FindAllByLuids(luids)
            .Where(member => !idHash.Contains(member.Id)).Select(UpdateMemberLuid);
        unitOfWork.LocalMemberRepository.UpdateAll(members.ToList());
    }

    private static void CorrectCreates(IEnumerable<string> luidsToCheck,
        IUnitOfWork unitOfWork)
    {
        var localMembers = unitOfWork.LocalMemberRepository
            .FindAllByLuids(luidsToCheck).Select(UpdateMemberLuid);
        unitOfWork.LocalMemberRepository.UpdateAll(localMembers.ToList());
    }

    /// <summary>
    /// Root members (null ParentId) are returned unchanged. Otherwise the Luid is changed in place,
    /// for example "abc" becomes "abc_MovedToNewStore", and the same object is returned so it can
    /// serve in a Select.
    /// </summary>
    private static LocalMember UpdateMemberLuid(LocalMember member)
    {
        if (member.ParentId != null)
        {
            member.Luid += MovedToNewStore;
        }

        return member;
    }
}
