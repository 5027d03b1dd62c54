/*
 * Declares two yes/no checks on a folder path concerning crypt containers.
 */
namespace Sync.Crypt;

public interface ICryptContainerPathAnalyzer
{
    bool CanCreateCryptContainer(string folderPath);
    bool PathIsInExistingCryptContainer(string folderPath);
}
