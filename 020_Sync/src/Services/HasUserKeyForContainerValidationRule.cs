/*
 * Fails a member with NoUserKey when the crypt analyzer identifies it as a container and the user
 * key manager has no user key; non-containers always pass. The fields are protected and Validate
 * is virtual, so subclasses can read the same dependencies and override the check.
 */
using Common.DB.Models.BaseModels;
using Common.Enumerations;
using Core.Crypt;
using Core.Services;

namespace Sync.Services
{
    public class HasUserKeyForContainerValidationRule : IValidationRule
    {
        protected readonly ICryptMemberAnalyzer CryptMemberAnalyzer;
        protected readonly IReadonlyBaseMember Member;
        protected readonly IUserKeyManager UserKeyManager;

        public HasUserKeyForContainerValidationRule(IReadonlyBaseMember member, ICryptMemberAnalyzer cryptMemberAnalyzer,
            IUserKeyManager userKeyManager)
        {
            CryptMemberAnalyzer = cryptMemberAnalyzer;
            Member = member;
            UserKeyManager = userKeyManager;
        }

        public virtual ValidationMemberResult Validate()
        {
            var validationMemberResult = new ValidationMemberResult();

            // The container test runs first, so HasUserKey is read only for containers.
            if (CryptMemberAnalyzer.IsContainer(Member) && !UserKeyManager.HasUserKey)
            {
                validationMemberResult.AddValidationError(OperationExecutionError.NoUserKey);
            }

            return validationMemberResult;
        }
    }
}
