/*
 * One enum with no explicit values, its members in alphabetical order. Several ids differ only by
 * a qualifier, such as the on-init variant of insufficient cloud storage, and so are looked up as
 * separate texts.
 */
namespace App.Core.Notifications;

/// <summary>
/// The notifications the UI shows; the name is the id the UI looks its texts up by.
/// </summary>
public enum NotificationId
{
    /// <summary>
    /// Values count from 0 in declared order, so adding a member in the middle renumbers all after
    /// it; the name is what stays fixed for the text lookup.
    /// </summary>
    NotificationApiNotAvailable,
    NotificationBackupCompletedWithErrors,
    NotificationBrokenMultifolderConnection,
    NotificationCannotDeleteTeamFolderLocally,
    NotificationFailedLogin,
    NotificationFailedServerCommunicationSslUntrusted,
    NotificationFailedToAddMountingPoint,
    NotificationInsufficientCloudStorage,
    NotificationInsufficientCloudStorageOnInit,
    NotificationMissingRequiredFolder,
    NotificationMultifoldersWereDeleted,
    NotificationMultipleBrokenMultifolderConnections,
    NotificationMustNotDeleteSyncFolder,
    NotificationNoInternetConnection,
    NotificationNotEnoughSpace,
    NotificationOnDemandError,
    NotificationQuotaThresholdExceeded,
    NotificationRemapInvalidPassword,
    NotificationRestoreCompleted,
    NotificationRestoreCompletedWithError,
    NotificationSettingReceivedSettingConfigDeletion,
    NotificationSettingReceivedSettingConfigSave,
    NotificationSettingReceivedSettingConfigUpdate,
    NotificationSyncIdleWithErrors,
    NotificationSynchronizationStart,
    NotificationWarningReMapNetworkDrivesFailed,
    NotificationWebDavAutomaticRetryFailed,
    NotificationWebsocketConnectionError,
}
