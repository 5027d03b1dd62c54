/*
 * Collects the list of validation rules to apply to a member at a local path.
 */
using Common.DB.Models.BaseModels;
using Core.Services;

namespace Sync.Services;

public interface IValidationRuleProvider
{
    List<IValidationRule> GetValidationRules(IReadonlyBaseMember member, string localPath);
}
