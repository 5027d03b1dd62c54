/*
 * Reports whether a member still carries its encrypted name, which means it is not decrypted. A
 * LocalMember whose Name equals its EncryptedName, or an ApiMember whose LocalName equals its
 * Name, counts as not decrypted. Any other member, of any type, passes.
 */
using Common.DB.Models;
using Common.DB.Models.BaseModels;
using Common.Enumerations;
using Core.Services;

namespace Sync.Services
{
    public class DecryptionValidationRule : IValidationRule
    {
        private IReadonlyBaseMember _baseMember;

        public DecryptionValidationRule(IReadonlyBaseMember baseMember)
        {
            _baseMember = baseMember;
        }

        public virtual ValidationMemberResult Validate()
        {
            var validationMemberResult = new ValidationMemberResult();

            if (MemberIsDecrypted())
            {
                return validationMemberResult;
            }

            // An undecrypted member that is not writable gets Unwritable, and a writable one gets
            // CryptError, which DecryptionMultifolderValidationRule may hide.
            var operationExecutionError = !_baseMember.Writable
                ? OperationExecutionError.Unwritable 
                : OperationExecutionError.CryptError;

            validationMemberResult.AddValidationError(operationExecutionError);

            return validationMemberResult;
        }

        private bool MemberIsDecrypted()
        {
            var baseMember = _baseMember;

            switch (baseMember)
            {
                // The two stacked cases share one return; a guard that is false lets the switch
                // fall through to default and true.
                case LocalMember localMember when localMember.Name == localMember.EncryptedName:
                case ApiMember apiMember when apiMember.LocalName == apiMember.Name:
                    return false;

                default:
                    return true;
            }
        }
    }
}
