/*
 * Declares choosing an IValidPathStrategy for a given folder path.
 */
using Sync.Synchronization.Crypt;

namespace Sync.Crypt;

public interface IValidPathStrategyFactory
{
    IValidPathStrategy GetValidPathStrategy(string folderPath);
}
