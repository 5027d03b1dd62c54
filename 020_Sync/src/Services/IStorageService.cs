/*
 * Starts and stops the storage service and, separately, the file watcher.
 */
namespace Sync.Services;

public interface IStorageService
{
    void StartStorageService();
    void StopStorageService();
    void StartFileWatcher();
    void StopFileWatcher();
}
