/*
 * Creates a crypt container at a folder path, optionally opening Explorer.
 */
namespace App.Core.Crypt
{
    public interface ICryptContainerCreationController
    {
        void CreateCryptContainer(string folderPath, bool openExplorer = false);
    }
}
