/*
 * Selects the media item listing strategy that fits a given backup.
 */
namespace App.Core.BackupAndRestore
{
    public interface IRestoreItemListProviderStrategyFactory
    {
        IRestoreItemListProviderStrategy GetRestoreItemListProviderStrategy(Backup backup);
    }
}
