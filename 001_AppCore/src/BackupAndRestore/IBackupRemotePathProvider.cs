/*
 * Gives the remote paths of backups: this device's backup folder, its files folder and its JSON
 * documents, plus the same paths for any backup by id.
 */
using System.Threading.Tasks;

namespace App.Core.BackupAndRestore;

public interface IBackupRemotePathProvider
{
    string GetDeviceBackupDirectoryPath();
    string GetGlobalBackupDirectoryPath();
    /// <summary>
    /// FeatureInitializer awaits this before anything else. The path mapper appends a backup id
    /// directly to the global path, with no separator in between.
    /// </summary>
    Task LoadGlobalBackupDirectoryPath();
    string GetFilesDirectoryPath();
    string GetMediaDirectoryPathForBackupId(string backupId, MediaType mediaType);
    string GetBackupJsonPath();
    string GetBackupJsonPathByBackupId(string backupId);
    string GetFilesJsonPath();
    string GetFilesJsonPathByBackupId(string backupId);
    string GetContactsJsonPathByBackupId(string backupId);
    string GetCalendarsJsonPathByBackupId(string backupId);
    string GetMediaJsonPathByBackupId(string backupId, MediaType mediaType);
}
