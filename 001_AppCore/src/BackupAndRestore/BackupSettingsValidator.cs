/*
 * Checks a backup name in a fixed order and returns the first problem found: null or empty, longer
 * than 20 characters, or containing one of the listed path or wildcard characters; otherwise it
 * returns None.
 */
namespace App.Core.BackupAndRestore;

public class BackupSettingsValidator : IBackupSettingsValidator
{
    public BackupSettingsError Validate(string backupName)
    {
        if (string.IsNullOrEmpty(backupName))
        {
            return BackupSettingsError.BackupNameEmpty;
        }

        if (backupName.Length > 20)
        {
            return BackupSettingsError.BackupNameTooLong;
        }

        if (backupName.IndexOfAny(new[] { '\\', '/', '*', ':', '?', '"', '<', '>', '|' }) > -1)
        {
            return BackupSettingsError.BackupNameInvalid;
        }

        return BackupSettingsError.None;
    }
}
