/*
 * Watches a sync folder path, optionally skipping excluded folders, until stopped.
 */
namespace Sync.Services
{
    public interface ISyncFolderWatcher
    {
        void Start(string syncFolderPath, string[] excludedFolders = null);

        void Stop();
    }
}
