/*
 * Gives the backup settings file's name and its full path.
 */
namespace App.Core.BackupAndRestore
{
    public interface IBackupSettingsJsonPathProvider
    {
        string FileName { get; }
        string FilePath { get; }
    }
}
