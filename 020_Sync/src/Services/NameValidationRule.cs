/*
 * Checks a member's name and reports InvalidFileName for files and folders alike when the check
 * fails. Files and folders differ only in which length check the name validator applies. Both also
 * reject a null or whitespace name, invalid symbols, and an Nhash that does not match the name.
 */
using Common.DB.Models.BaseModels;
using Common.Enumerations;
using Core.Services;

namespace Sync.Services
{
    public class NameValidationRule : IValidationRule
    {
        private readonly IReadonlyBaseMember _member;
        private readonly IMemberNameValidator _memberNameValidator;

        public NameValidationRule(IReadonlyBaseMember member, IMemberNameValidator memberNameValidator)
        {
            _member = member;
            _memberNameValidator = memberNameValidator;
        }

        public ValidationMemberResult Validate()
        {
            var result = new ValidationMemberResult();

            // Any member that is not IsFile takes the folder rules.
            if (_member.IsFile)
            {
                if (FileNameIsInvalid())
                {
                    result.AddValidationError(OperationExecutionError.InvalidFileName);
                }
            }
            else if (FolderNameIsInvalid())
            {
                result.AddValidationError(OperationExecutionError.InvalidFileName);
            }

            return result;
        }

        private bool FileNameIsInvalid()
        {
            // The || chain stops at the first failure, so a blank name never reaches the
            // validator, and the Nhash check runs only after the length and symbol checks pass.
            return string.IsNullOrWhiteSpace(_member.Name) ||
                   !_memberNameValidator.FileNameLengthIsValid(_member.Name) ||
                   !_memberNameValidator.SymbolsInNameAreValid(_member.Name) ||
                   !_memberNameValidator.NhashForNameIsValid(_member.Nhash, _member.Name);
        }

        private bool FolderNameIsInvalid()
        {
            return string.IsNullOrWhiteSpace(_member.Name) ||
                   !_memberNameValidator.FolderNameLengthIsValid(_member.Name) ||
                   !_memberNameValidator.SymbolsInNameAreValid(_member.Name) ||
                   !_memberNameValidator.NhashForNameIsValid(_member.Nhash, _member.Name);
        }
    }
}
