/*
 * Every member is a void call that returns nothing to the caller, and all but
 * ClearLastCachedNotification start with Show. Most take no arguments, so the content of those
 * notifications cannot come from the caller.
 */
namespace App.Core.Notifications
{
    public interface IUiNotificationService
    {
        void ShowNoUserKeyUiNotification();

        /// <summary>
        /// The restore members are among the few that take caller data; the variant with errors
        /// takes only the backup name.
        /// </summary>
        void ShowRestoreCompletedUiNotification(string backupName, string restoreFolder);

        void ShowRestoreCompletedWithErrorsUiNotification(string backupName);

        void ShowBackupCompletedWithErrorsUiNotification();

        void ShowInsufficientCloudStorageUiNotification();
        void ShowFailedToAddMountingPoint();
        void ShowWebsocketConnectionError();
        void ShowOnDemandError();
        void ShowNotEnoughSpace();
        void ShowNoInternetConnection();
        void ShowApiNotAvailable();
        void ShowFailedLogin();
        void ShowInsufficientCloudStorageOnInitialize();
        void ShowReMapNetworkDrivesFailed();
        /// <summary>
        /// availableSpace is a string, so the caller formats the amount before calling.
        /// </summary>
        void ShowQuotaThresholdExceededMessage(string availableSpace);
        void ShowCannotDeleteTeamFolderLocally();
        void ShowSslUntrustedError();
        void ShowSettingsConfigDeletionSuccess();
        void ShowSettingsConfigUpdateSuccess();
        void ShowSettingsConfigSaveSuccess();
        void ShowRemapInvalidPassword();
        void ShowSyncIdleWithErrors();
        void ShowMustNotDeleteSyncFolder();
        void ShowMissingRequiredFolder();
        void ShowWebDavAutomaticRetryFailed();
        /// <summary>
        /// The single-folder variant takes a folder name; the multiple variant takes only an int
        /// count.
        /// </summary>
        void ShowBrokenMultifolderConnection(string folderName);
        void ShowMultipleBrokenMultifolderConnections(int count);
        void ClearLastCachedNotification();
        void ShowRemovedMultifoldersDuringInitalSync(int deletedFolders);
    }
}
