/*
 * Declares creating a new container, creating a crypt folder, or converting an existing folder
 * into a container.
 */
namespace Sync.Crypt;

public interface ILocalCryptContainerCreator
{
    void CreateNewContainer(string containerPath, bool openExplorer = false);
    void CreateCryptFolder(string cryptFolderPath);
    void ConvertToContainer(string folderPath);
}
