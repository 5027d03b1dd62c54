/*
 * Takes a RestoreSetupConfig and synchronously returns a RestoreBackupResponse.
 */
using App.Core.BackupAndRestore.RestoreSetup;
using Hub.Common.MessageData;

namespace App.Core.HubCommunication.Backup
{
    public interface IRestoreBackupAction
    {
        RestoreBackupResponse Restore(RestoreSetupConfig config);
    }
}
