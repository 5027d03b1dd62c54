using System;
using Common.Adapter;
using Common.DB.Models.BaseModels;
using Common.Enumerations;

namespace Core.Services
{
    /// <summary>
    /// Marks a member whose name Windows reserves; only where the program runs on Windows, since
    /// other systems accept these names.
    /// </summary>
    public class ReservedWindowsFileNameValidationRule : ReservedWindowsFileNameValidation, IValidationRule
    {
        private readonly IReadonlyBaseMember _member;
        private readonly IEnvironment _environment;

        public ReservedWindowsFileNameValidationRule(IReadonlyBaseMember member, IEnvironment environment)
        {
            _member = member;
            _environment = environment;
        }

        public ValidationMemberResult Validate()
        {
            var validationMemberResult = new ValidationMemberResult();
            if (_environment.OSVersion().Platform == PlatformID.Win32NT && !ValidateName(_member.Name))
            {
                validationMemberResult.AddValidationError(OperationExecutionError.ReservedWindowsFileName);
            }

            return validationMemberResult;
        }
    }
}
