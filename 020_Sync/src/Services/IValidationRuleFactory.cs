/*
 * Builds individual validation rules for a base member, one factory method per check; the
 * excluded-paths, path and team-folder checks also take the local path, while the attribute, name,
 * key, decryption and reserved-name checks need only the member.
 */
using Common.DB.Models;
using Common.DB.Models.BaseModels;
using Core.Services;

namespace Sync.Services;

public interface IValidationRuleFactory
{
    /// <summary>
    /// The excluded-paths rule needs the local path in addition to the member.
    /// </summary>
    IValidationRule GetExcludedPathsValidationRule(IReadonlyBaseMember member, string localPath);

    IValidationRule GetAttributesValidationRule(IReadonlyBaseMember member);

    IValidationRule GetNameValidationRule(IReadonlyBaseMember member);

    IValidationRule GetPathValidationRule(IReadonlyBaseMember member, string localPath);

    IValidationRule GetHasUserKeyForContainerValidationRule(IReadonlyBaseMember member);

    IValidationRule GetDecryptionValidationRule(IReadonlyBaseMember member);

    IValidationRule GetValidHasKeyValidationRule(IReadonlyBaseMember member);

    IValidationRule GetTeamFolderValidationRule(IReadonlyBaseMember member, string localPath);

    IValidationRule GetReservedWindowsFileNameValidationRule(IReadonlyBaseMember baseMember);
}
