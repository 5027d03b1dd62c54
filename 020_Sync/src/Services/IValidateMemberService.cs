using Common.DB.Models;
using Core.Services;

namespace Sync.Services;

/// <summary>
/// Checks whether a local or an API member may be synced. An empty result means yes.
/// </summary>
public interface IValidateMemberService
{
    /// <summary>
    /// Checks whether a local member can be synced.
    /// If not, the reason is returned as error code.
    /// </summary>
    /// <returns>List of reason codes, that why this member can NOT be synced. If empty list, then sync ist supposed to be ok!</returns>
    ValidationMemberResult ValidateCanBeSynced(IReadonlyLocalMember member, string localPath);

    /// <summary>
    /// Checks whether an API member can be synced.
    /// If not, the reason is returned as error code.
    /// </summary>
    /// <returns>List of reason codes, that why this member can NOT be synced. If empty list, then sync ist supposed to be ok!</returns>
    ValidationMemberResult ValidateCanBeSynced(ApiMember apiMember);
}
