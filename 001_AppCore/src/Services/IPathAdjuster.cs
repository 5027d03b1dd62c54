/*
 * Derives a folder path string from a current path and a new sync folder path.
 */
namespace App.Core.Services
{
    public interface IPathAdjuster
    {
        string GetPathForNewFolder(string currentPath, string newSyncFolderPath);
    }
}
