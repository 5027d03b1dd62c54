namespace Sync.SyncEngine
{
    /// <summary>
    /// Cleans up old cache files
    /// </summary>
    public interface ICacheCleaner
    {
        /// <summary>
        /// Deletes the old cache files in the given cache path
        /// </summary>
        void DeleteOldCacheFiles(string cachePath);
    }
}
