/*
 * Prepares the current restore settings from a restore setup configuration.
 */
namespace App.Core.BackupAndRestore.RestoreSetup
{
    public interface ICurrentRestoreSettingsPreparer
    {
        void PrepareCurrentRestoreSettings(RestoreSetupConfig restoreSetupConfig);
    }
}
