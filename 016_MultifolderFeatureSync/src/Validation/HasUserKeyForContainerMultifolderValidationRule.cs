/*
 * Wraps the container user-key check so that, when the check fails, the failure is kept out of the
 * error list; the factory uses this variant only for stores that are not the main sync.
 */
using Common.DB.Models.BaseModels;
using Core.Crypt;
using Core.Services;
using Sync.Services;

namespace MultifolderFeature.Sync.Validation;

public class HasUserKeyForContainerMultifolderValidationRule : HasUserKeyForContainerValidationRule
{
    public HasUserKeyForContainerMultifolderValidationRule(IReadonlyBaseMember member, ICryptMemberAnalyzer cryptMemberAnalyzer, IUserKeyManager userKeyManager) : base(member, cryptMemberAnalyzer, userKeyManager)
    {
    }

    public override ValidationMemberResult Validate()
    {
        var validationMemberResult = base.Validate();

        // Only invalid results are changed, and IsValid stays false; only their visibility in the
        // error list is cleared.
        if (!validationMemberResult.IsValid)
        {
            validationMemberResult.ShouldShowInErrorList = false;
        }

        return validationMemberResult;
    }
}
