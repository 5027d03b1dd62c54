/*
 * Builds the name validation rules for a folder name under a parent path.
 */
namespace App.Core.Crypt
{
    public interface IContainerNameValidationRuleFactory
    {
        IEnumerable<IContainerNameValidationRule> GetValidationRules(string parentPath, string cryptFolderName);
    }
}
