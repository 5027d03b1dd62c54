/*
 * Checks a backup name and returns a BackupSettingsError value.
 */
namespace App.Core.BackupAndRestore;

public interface IBackupSettingsValidator
{
    BackupSettingsError Validate(string backupName);
}
