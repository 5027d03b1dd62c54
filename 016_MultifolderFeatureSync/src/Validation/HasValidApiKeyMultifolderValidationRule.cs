/*
 * Wraps the API-member key check so that a failed check is hidden from the error list, but only
 * when the member has a key file; without a key file the base result is returned unchanged.
 */
using Common.DB.Models;
using Core.Crypt;
using Core.Services;
using Crypt;
using Sync.Crypt;
using Sync.Services;

namespace MultifolderFeature.Sync.Validation;

public class HasValidApiKeyMultifolderValidationRule : HasValidApiKeyValidationRule
{
    readonly ApiMember _apiMember;

    public HasValidApiKeyMultifolderValidationRule(ApiMember apiMember, IContentKeyDecryptorService contentKeyDecryptorService, IContentKeyEncryptor contentKeyEncryptor, ICryptMemberAnalyzer cryptMemberAnalyzer) : base(apiMember, contentKeyDecryptorService, contentKeyEncryptor, cryptMemberAnalyzer)
    {
        _apiMember = apiMember;
    }

    public override ValidationMemberResult Validate()
    {
        var validationMemberResult = base.Validate();

        // Both conditions must hold: a member with a null KeyFile keeps whatever
        // ShouldShowInErrorList the base rule set.
        if (_apiMember.KeyFile != null && !validationMemberResult.IsValid)
        {
            validationMemberResult.ShouldShowInErrorList = false;
        }

        return validationMemberResult;
    }
}
