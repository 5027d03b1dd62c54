/*
 * Picks the restore strategy that fits a given restore item.
 */
namespace App.Core.BackupAndRestore
{
    public interface IRestoreStrategyFactory
    {
        IRestoreStrategy GetRestoreStrategy(RestoreItem restoreItem);
    }
}
