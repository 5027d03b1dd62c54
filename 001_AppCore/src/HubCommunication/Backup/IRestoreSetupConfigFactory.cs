/*
 * Builds a RestoreSetupConfig asynchronously from either a Windows or a mobile restore request;
 * both overloads yield the same config type.
 */
using App.Core.BackupAndRestore.RestoreSetup;
using Hub.Common.MessageData;

namespace App.Core.HubCommunication.Backup
{
    public interface IRestoreSetupConfigFactory
    {
        Task<RestoreSetupConfig> Create(RestoreWindowsBackupRequest request);

        Task<RestoreSetupConfig> Create(RestoreMobileBackupRequest request);
    }
}
