/*
 * Validates a local or API member by getting an ordered rule list from the provider and running
 * the rules in turn. The first invalid result is returned as it is, so later rules do not run, and
 * if all rules pass, a fresh empty result is returned. API members are validated with their own
 * LocalPath.
 */
using System.Collections.Generic;
using Common.DB.Models;
using Common.Enumerations;
using Core.Services;

namespace Sync.Services
{
    public class WindowsNtfsValidateMemberService : IValidateMemberService
    {
        private readonly IValidationRuleProvider _validationRuleProvider;

        public WindowsNtfsValidateMemberService(IValidationRuleProvider validationRuleProvider)
        {
            _validationRuleProvider = validationRuleProvider;
        }

        public ValidationMemberResult ValidateCanBeSynced(IReadonlyLocalMember localMember, string localPath)
        {
            var validationRules = _validationRuleProvider.GetValidationRules(localMember, localPath);
            return ValidateCanBeSynced(validationRules);
        }

        public ValidationMemberResult ValidateCanBeSynced(ApiMember apiMember)
        {
            var validationRules = _validationRuleProvider.GetValidationRules(apiMember, apiMember.LocalPath);
            return ValidateCanBeSynced(validationRules);
        }

        private static ValidationMemberResult ValidateCanBeSynced(List<IValidationRule> validationRules)
        {
            foreach (var validationRule in validationRules)
            {
                var validationMemberResult = validationRule.Validate();

                // Returns the first validation error
                if (!validationMemberResult.IsValid)
                {
                    return validationMemberResult;
                }
            }

            // An empty rule list also ends here and counts as valid.
            return new ValidationMemberResult();
        }
    }
}
