/*
 * Declares a single yes/no check whether a folder path lies in a crypt container.
 */
namespace Sync.Crypt;

public interface ICryptContainerPathAnalyzerHelper
{
    bool PathIsInCryptContainer(string folderPath);
}
