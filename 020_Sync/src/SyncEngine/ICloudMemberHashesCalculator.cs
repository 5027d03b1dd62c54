using Common.DB.Models;

namespace Sync.SyncEngine;

/// <summary>
/// Recalculates the hashes of modified cloud members, including an outdated hash still used by
/// older clients.
/// </summary>
public interface ICloudMemberHashesCalculator
{
    /// <summary>
    /// Method to compute the CloudMemberHashes for the given members
    /// Special attention is paied to the hash CHASH_SAHWC1822 which is outdated.
    /// It gets recalculated to be able to sync from older mac clients.
    /// In this version, it differs to CHASH and it is coupled to the old trashcan compatibility implemented due to Security reasons.
    /// As soon as we decide to sync by default, the hash will be removed!
    /// </summary>
    /// <param name="modifiedMembers"></param>
    void RecalculateCloudMemberHashes(IReadOnlyCollection<IReadonlyCloudMember> modifiedMembers);
}
