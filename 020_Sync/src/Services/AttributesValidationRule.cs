/*
 * Reports a member attributes error when the member cannot be read, unless it counts as an
 * exceptional folder; readable members and exceptional folders get an empty, valid result.
 */
using Common.DB.Models.BaseModels;
using Common.Enumerations;
using Core.Services;
using Core.Utils;

namespace Sync.Services
{
    public class AttributesValidationRule : IValidationRule
    {
        private readonly IReadonlyBaseMember _member;

        public AttributesValidationRule(IReadonlyBaseMember member)
        {
            _member = member;
        }

        public ValidationMemberResult Validate()
        {
            var validationMemberResult = new ValidationMemberResult();

            // Writability is not consulted here; only readability and the exceptional-folder check
            // decide.
            if (!_member.Readable && !_member.IsExceptionalFolder())
            {
                validationMemberResult.AddValidationError(OperationExecutionError.MemberAttributesInvalidValue);
            }

            return validationMemberResult;
        }
    }
}
