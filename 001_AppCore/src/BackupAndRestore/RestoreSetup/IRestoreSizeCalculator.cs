/*
 * Computes the total size of a restore setup as a long.
 */
namespace App.Core.BackupAndRestore.RestoreSetup
{
    public interface IRestoreSizeCalculator
    {
        long CalculateRestoreSize(RestoreSetupConfig restoreSetupConfig);
    }
}
