/*
 * Runs the base decryption check unchanged. When that check fails for a writable member, which
 * means the error is CryptError, the error is kept but hidden from the error list, so only
 * Unwritable failures are listed.
 */
using Common.DB.Models.BaseModels;
using Core.Services;

namespace Sync.Services
{
    public class DecryptionMultifolderValidationRule : DecryptionValidationRule
    {
        private readonly IReadonlyBaseMember _baseMember;

        public DecryptionMultifolderValidationRule(IReadonlyBaseMember baseMember) : base(baseMember)
        {
            _baseMember = baseMember;
        }

        public override ValidationMemberResult Validate()
        {
            var validationResult = base.Validate();

            if (validationResult.IsValid == false && _baseMember.Writable)
            {
                validationResult.ShouldShowInErrorList = false;
            }

            return validationResult;
        }
    }
}
