/*
 * Declares every request the Ui process can issue to Hub, covering sync control, tree views,
 * settings, login, crypt keys, backup and restore, error reports, sharing, consent, camera upload
 * and multifolders. Each member returns a bare Task and takes at most one message-data argument,
 * so a caller can only await completion and no signature here hands a reply value back. Methods
 * prefixed Get take no argument, except GetOnDemandTreeViewNodes, GetKeyAsQrCode,
 * GetShareLinkRequest and the two share-settings getters.
 */
using System.Threading.Tasks;
using Hub.Common.MessageData;
using ErrorReport = Hub.Common.MessageData.ErrorReport;
using CameraUpload = Hub.Common.MessageData.CameraUpload;
using Multifolder = Hub.Common.MessageData.Multifolder;

namespace Hub.Interfaces
{
    /// <summary>
    /// All methods in this interface have to be implemented as part of the API contract
    /// between Hub and Ui process. Datatypes also have to be the same!
    /// Any data contract changes in this interface require also changes in the Hub.Api which
    /// serves the API on Hub.
    /// </summary>
    public interface IUiToAppMethods
    {
        Task StartSync();
        Task PauseSync();
        /// <summary>
        /// Takes no argument and returns no value, so the registration itself carries no sync state
        /// back to the caller.
        /// </summary>
        Task RegisterToSyncStateUpdates();
        Task ToggleSyncState();
        Task EnableSync();
        Task GetTeamFolderSyncState();
        Task SetTeamFolderSyncState(TeamFolderSyncData data);
        Task GetSelectiveSyncState();
        Task SetSelectiveSyncState(SelectiveSyncState data);
        Task GetTreeViewData();
        Task GetInitialOnBoardingTreeViewData();
        /// <summary>
        /// The only tree-view call given a request object, since GetTreeViewData and
        /// GetInitialOnBoardingTreeViewData take none.
        /// </summary>
        Task GetOnDemandTreeViewNodes(OnDemandNodesRequest data);
        Task GetSyncTransferInfo();
        Task SubscribeToStorageData();
        Task GetSyncFolderPath();
        /// <summary>
        /// Paired by name with GetSyncFolderPath, and its path data travels in SyncFolderPathData.
        /// </summary>
        Task MoveSyncFolder(SyncFolderPathData data);
        Task GetProxySettings();
        Task SetProxySettings(ProxySettingsData data);
        Task GetConnectivityStatus();
        Task GetMediaUploadState();
        Task SetMediaUploadState(MediaUploadData data);
        Task GetClientInfo();
        Task LoginRequest(LoginData data);
        Task LogoutRequest();
        Task GetLoginInfo();
        Task CloseAppRequest();
        Task LocaleRequest();
        Task GetFeatureActivation();
        Task CreateKey(KeyData data);
        Task GetKeyAsQrCode(CryptKeyDataRequest request);
        Task ExportKey(ExportKeyRequest data);
        /// <summary>
        /// Unlike CreateKey, ExportKey and ImportCryptKey, this takes no data, so the call itself
        /// names no key.
        /// </summary>
        Task DeleteKey();
        Task DecryptData(DecryptDataRequest data);
        Task CreateContainer(CreateContainerRequest data);
        Task ChangeCryptKeyPassword(ChangeCryptKeyPasswordData data);
        Task GetLocalCryptContainerCount();
        Task ImportCryptKey(ImportKeyRequestData data);
        Task DeleteCryptEntries(DeleteCryptEntriesData data);
        Task GetExistingBackups();
        Task DeleteBackup(DeleteBackupRequest data);
        Task GetAvailableDriveLetters();
        Task SetUpDriveRequest(SetUpDriveRequestData data);
        Task GetDriveConfigRequest();
        Task ChangeDriveRequest(ChangeDriveRequest data);
        Task RestoreMobileBackupRequest(RestoreMobileBackupRequest data);
        /// <summary>
        /// Takes no argument and names neither a backup nor a restore.
        /// </summary>
        Task CancelBackupOrRestoreRequest();
        Task ConnectCommunicationWindow();
        Task GetBackupConfigurationRequest();
        Task LoadBackupFileTreeRequest();
        Task LoadBackupFileTreeChildrenRequest(BackupFileTreePathData data);
        Task RegisterBackupAndRestoreEventsRequest();
        Task ClearTreeViewCache();
        Task SaveBackupConfigurationRequest(SaveBackupConfigurationData data);
        Task LoadRestoreFileTreeRequest(LoadRestoreTreeRequest data);
        /// <summary>
        /// Takes its own CancelLoadRestoreTreeRequest type rather than the LoadRestoreTreeRequest
        /// passed to the load call.
        /// </summary>
        Task CancelLoadRestoreFileTreeRequest(CancelLoadRestoreTreeRequest data);
        Task RestoreWindowsBackupRequest(RestoreWindowsBackupRequest data);
        Task StartManualBackupRequest();
        Task GetSyncErrorsRequest();
        Task GetInitialSyncDataRequest();
        Task SetUpInitialSyncRequest(SetUpInitialSyncRequestData data);
        Task GetErrorInfoRequest();
        Task GetBackupErrorsRequest();
        Task GetRestoreErrorsRequest();
        Task CommunicationWindowResponse();
        /// <summary>
        /// ExportErrorReportData is reached through the ErrorReport alias declared at the top of
        /// the file, while CollectErrorReportRequest takes no data.
        /// </summary>
        Task ExportErrorReportRequest(ErrorReport.ExportErrorReportData data);
        Task CollectErrorReportRequest();
        Task DeleteDbRequest();
        Task DeleteLocalUserContextRequest();
        Task TeamFolderToggleErrorResumeRequest();
        Task TeamfolderToggleErrorIgnoreRequest();
        Task GetShareLinkRequest(GetShareLinkRequest data);
        Task UpdateShareRequest(ShareSettingsData settingsData);
        Task GetFolderShareSettingsRequest(GetFolderShareSettingsRequest data);
        Task GetFileShareSettingsRequest(GetFileShareSettingsRequest data);
        Task SetConsent(ConsentData consentData);
        Task GetConsentRequest();
        /// <summary>
        /// The argument type resolves through the CameraUpload alias, and CancelCameraUpload takes
        /// no data.
        /// </summary>
        Task StartCameraUpload(CameraUpload.StartCameraUpload data);
        Task CancelCameraUpload();
        Task BlacklistDeviceForCameraUploadRequest(CameraUpload.BlacklistDeviceData data);
        Task ConnectedDevicesRequest();
        Task ShowMarketingMessageRequest();
        Task UxHeartbeatRequest();
        Task MultifolderListRequest();
        Task MultifolderListInitialSyncRequest();
        /// <summary>
        /// The four multifolder methods that take data use types reached through the Multifolder
        /// alias, while the two list requests take none.
        /// </summary>
        Task MultifolderConfirmAddRequest(Multifolder.MultifolderConfirmAddData data);
        Task MultifolderConfirmMergeRequest(Multifolder.MultifolderConfirmMergeData data);
        Task AddMultifolderFromSettingsRequest(Multifolder.AddMultifolderFromSettingsData data);
        Task RemoveMultifolderFromSettingsRequest(Multifolder.RemoveMultifolderFromSettingsData data);
        /// <summary>
        /// Paired by name with GetUseShellExtensions, which takes no argument.
        /// </summary>
        Task SetUseShellExtensions(UseShellExtensionsData data);
        Task GetUseShellExtensions();
    }
}
