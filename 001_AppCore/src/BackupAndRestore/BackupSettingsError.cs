namespace App.Core.BackupAndRestore
{
    /// <summary>
    /// Why the backup settings cannot be saved.
    /// </summary>
    public enum BackupSettingsError
    {
        None,
        BackupNameEmpty,
        BackupNameInvalid,
        BackupNameTooLong
    }
}
