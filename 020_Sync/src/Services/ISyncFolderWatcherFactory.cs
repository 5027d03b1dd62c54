/*
 * Supplies ISyncFolderWatcher instances through a single parameterless creation method.
 */
namespace Sync.Services
{
    public interface ISyncFolderWatcherFactory
    {
        ISyncFolderWatcher CreateSyncFolderWatcher();
    }
}
