/*
 * Creates the restore folder and removes the cache folder; both steps are synchronous.
 */
namespace App.Core.BackupAndRestore
{
    public interface IRestorePreparator
    {
        void CreateRestoreFolder();

        void RemoveCacheFolder();
    }
}
