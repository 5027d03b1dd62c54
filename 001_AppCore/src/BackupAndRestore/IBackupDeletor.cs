/*
 * Deletes one given backup as an asynchronous task.
 */
using System.Threading.Tasks;

namespace App.Core.BackupAndRestore
{
    public interface IBackupDeletor
    {
        Task DeleteBackup(Backup backup);
    }
}
