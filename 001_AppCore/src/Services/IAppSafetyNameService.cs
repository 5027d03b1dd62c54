/*
 * Builds a folder path string from a folder name and a parent path.
 */
namespace App.Core.Services
{
    public interface IAppSafetyNameService
    {
        string GetSafetyFolderPath(string folderName, string parentPath);
    }
}
