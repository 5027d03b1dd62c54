/*
 * Validates a crypt folder name under a parent path, returning a string asynchronously.
 */
namespace App.Core.Crypt
{
    public interface IContainerNameValidator
    {
        Task<string> ValidateFolderName(string parentPath, string cryptFolderName);
    }
}
