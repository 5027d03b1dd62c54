/*
 * Converts backups in both directions between Core.BackupAndRestore.Backup and the BackupData
 * message type, and totals sizes into a long. Inside this namespace a bare Backup names the
 * namespace itself, so the type is written qualified.
 */
using App.Core.BackupAndRestore;
using Hub.Common.MessageData;

namespace App.Core.HubCommunication.Backup
{
    public interface IBackupDataMapper
    {
        BackupData Map(Core.BackupAndRestore.Backup backup);

        long AccumulateSizes(Core.BackupAndRestore.Backup backup);

        Core.BackupAndRestore.Backup Map(BackupData backup);
    }
}
