/*
 * Checks whether a local path exists with its letter case matching exactly.
 */
namespace Sync.Services;

public interface ILocalPathValidator
{
    bool ExistsCaseSensitive(string localPath);
}
