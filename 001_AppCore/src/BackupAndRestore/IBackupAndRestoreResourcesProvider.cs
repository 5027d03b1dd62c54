/*
 * Supplies the LastBackupIncomplete string for the backup and restore feature.
 */
namespace App.Core.BackupAndRestore;

public interface IBackupAndRestoreResourcesProvider
{
    string LastBackupIncomplete { get; }
}
