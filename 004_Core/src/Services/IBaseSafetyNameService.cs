/*
 * Produces safety names and paths for folders and files. All four methods take the same three
 * inputs: the entry name, the parent's long id and the parent's path.
 */
namespace Core.Services
{
    public interface IBaseSafetyNameService
    {
        string GetSafetyFolderPath(string folderName, long parentId, string parentPath);
        string GetSafetyFolderName(string folderName, long parentId, string parentPath);
        string GetSafetyFilePath(string fileName, long parentId, string parentPath);
        string GetSafetyFileName(string filename, long parentId, string parentPath);
    }
} 
