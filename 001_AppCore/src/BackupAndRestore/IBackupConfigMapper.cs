/*
 * Maps an int backup day to a config result, and backup settings back to an int.
 */
namespace App.Core.BackupAndRestore
{
    public interface IBackupConfigMapper
    {
        BackupConfigMapResult Map(int backupDay);
        int Map(IBackupSettingsJson backupSettingsJson);
    }
}
