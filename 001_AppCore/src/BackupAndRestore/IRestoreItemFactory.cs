/*
 * Turns one backup item from a given backup into a restore item.
 */
namespace App.Core.BackupAndRestore
{
    public interface IRestoreItemFactory
    {
        RestoreItem Create(BackupItem backupItem, Backup backup);
    }
}
