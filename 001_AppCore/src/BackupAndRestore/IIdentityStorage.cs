/*
 * Supplies the backup id as a string.
 */
namespace App.Core.BackupAndRestore;

public interface IIdentityStorage
{
    string GetBackupId();
}
