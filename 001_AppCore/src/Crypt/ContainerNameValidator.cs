/*
 * Runs the factory's container-name rules one at a time and reports the first failing rule's error
 * code, or NoError when all of them pass.
 */
using System.Threading.Tasks;

namespace App.Core.Crypt
{
    public class ContainerNameValidator : IContainerNameValidator
    {
        private readonly IContainerNameValidationRuleFactory _containerNameValidationRuleFactory;

        public ContainerNameValidator(IContainerNameValidationRuleFactory containerNameValidationRuleFactory)
        {
            _containerNameValidationRuleFactory = containerNameValidationRuleFactory;
        }
        
        /// <summary>
        /// Rules are awaited in sequence, and the loop returns at the first failure. Later rules,
        /// including the remote lookup, are then neither built nor run. An exception thrown by a
        /// rule propagates to the caller.
        /// </summary>
        public async Task<string> ValidateFolderName(string parentPath, string cryptFolderName)
        {
            foreach (var validationRule in _containerNameValidationRuleFactory.GetValidationRules(parentPath, cryptFolderName))
            {
                if (!await validationRule.IsValid())
                {
                    return validationRule.GetErrorType();
                }
            }

            return ContainerNameValidationError.NoError;
        }
        
    }
}
