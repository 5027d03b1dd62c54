/*
 * Counts the restore items described by a setup configuration.
 */
namespace App.Core.BackupAndRestore.RestoreSetup
{
    public interface IRestoreItemCounter
    {
        int Count(RestoreSetupConfig restoreSetupConfig);
    }
}
