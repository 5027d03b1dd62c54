using Hub.Common.MessageData;
using Hub.Common.MessageData.Multifolder;
using Hub.Common.MessageData.CameraUpload;
using System.Threading.Tasks;
using Hub.Common.MessageData.ErrorReport;
using Hub.Common.MessageData.MessageBox;

namespace Hub.Interfaces;

public interface IAppToUiMethods
{
    Task AvailableDriveLettersResponse(AvailableDriveLettersData data);

    Task BackupOrRestoreFinished(BackupOrRestoreFinishedResult data);
    Task BackupOrRestoreOffline();
    Task BackupOrRestoreReconnected();
    Task BackupOrRestoreProgressReport(BackupRestoreProgressReport data);
    Task CancelBackupOrRestoreResponse();
    Task ChangeDriveResponse(ChangeDriveResponse data);

    Task ClientInfoResult(ClientInfo info);
    Task CloseAppResult();

    Task CreateContainerResponse(CreateContainerResponse data);
    Task CreateKeyResponse(KeyData data);
    Task CryptKeyPasswordChanged(CryptKeyPasswordChangedResult result);

    Task DecryptDataProgressReport(DecryptDataProgressReport data);
    Task DecryptDataResponse(DecryptDataResponse data);
    Task DeleteBackupResponse(DeleteBackupResponse data);
    Task DeleteCryptEntriesProgressResponse(DeleteCryptEntriesProgressResponse data);
    Task DeleteCryptEntriesResponse(DeleteCryptEntriesResponse data);
    Task DeleteKeyProgressReport(DeleteKeyProgressReport data);
    Task DeleteKeyResponse(DeleteKeyResponse data);

    Task ExportKeyResponse(ExportKeyResponse data);

    Task EnableSelectiveSync();

    Task FeatureResponse(FeatureData data);
    Task ForceCloseApp();

    Task GetBackupConfigurationResult(BackupConfigurationData data);
    Task GetDriveConfigResponse(DriveConfig data);
    Task GetErrorInfoResponse(GetErrorInfoResponse data);
    Task GetBackupErrorsResponse(GetBackupErrorsResponse data);
    Task GetRestoreErrorsResponse(GetRestoreErrorsResponse data);
    Task GetExistingBackupsResponse(GetExistingBackupsResponse data);
    Task GetInitialSyncDataResponse(InitialSyncData data);
    Task GetSyncErrorsResponse(GetSyncErrorsResponse data);

    Task ImportCryptKeyResponse(ImportKeyResult data);

    Task KeyAsQrCodeResponse(CryptKeyData data);

    Task LoadBackupFileTreeChildrenResult(BackupFileTreePathData data);
    Task LoadBackupFileTreeResult(BackupFileTreeData data);
    Task LoadRestoreFileTreeResponse(BackupFileTreeData data);
    Task LocalCryptContainerCountResult(LocalCryptContainerCountData data);

    Task LoginChanging();
    Task LoginInfoResult(GetLoginInfoResponseData infoResponseData);
    Task LoginResponse(GetLoginInfoResponseData infoResponseData);
    Task LoginTrigger();
    Task LogoutResponse();

    Task MediaUploadStateResult(MediaUploadData data);

    Task MoveSyncFolderResponse(SyncFolderPathData data);

    Task OnDemandTreeViewNodesResponse(OnDemandNodesResponse data);
    Task OpenSharesWindow(ShareData createShareData);
    Task NudgeSharesWindow(ShareData shareData);
    Task OpenSettingsWindow(OpenSettingsMessageData data);

    Task ProxySettingsResult(ProxySettingsData data);

    Task RegisterBackupAndRestoreEventsResponse(RegisterBackupAndRestoreEventsResponse data);
    Task RestoreBackupResponse(RestoreBackupResponse data);

    Task SaveBackupConfigurationResult(SaveBackupConfigurationResultData data);
    Task SelectiveSyncStateUpdate(SelectiveSyncState data);
    Task SetProxySettingsResponse(SetProxySettingsResponseData data);
    Task GetConnectivityStatusResponse(ConnectivityStatus data);
    Task SetUpDriveResponse(SetUpDriveResponseData data);
    Task SetUpInitialSyncResponse(SetUpInitialSyncResponseData data);
    Task ShowCrashWindow(ShowCrashWindowTrigger data);
    Task ShowNotification(ShowNotificationData data);

    Task StorageDataUpdate(StorageData data);
    Task SyncFolderPathResponse(SyncFolderPathData data);
    Task SyncStateUpdate(SyncStatus data);
    Task SyncTransferInfoResult(SyncTransferInfoData data);

    Task TeamFolderSyncStateUpdate(TeamFolderSyncData data);
    Task TreeViewDataResponse(TreeViewData data);

    Task LocaleResult(LocaleData data);

    Task GetShareLinkResponse(GetShareLinkResponse data);
    Task UpdateShareResponse(UpdateShareResponse data);

    Task WelcomeTrigger(WelcomeTriggerData data);

    Task ConsentTrigger();

    Task ExportErrorReportResponse();

    Task CollectErrorReportResponse(ErrorReportSizeData data);

    Task RequestCommunicationWindowResponse();

    Task CreateCryptContainerFromShell(CreateCryptContainerCommand data);

    Task GetFolderShareSettingsResponse(ShareSettingsData data);
    Task GetFileShareSettingsResponse(ShareSettingsData data);

    Task GetConsentResponse(ConsentData data);

    Task ShowMarketingMessage(MarketingMessageData data);

    Task CameraUploadTrigger();
    Task CameraUploadCancelled(CameraUploadCancelled data);
    Task CameraUploadFinished(CameraUploadFinished data);
    Task ConnectedDevicesResponse(ConnectedDevicesResponse data);
    Task CameraUploadProgressReport(CameraUploadProgressReport data);
    
    Task MultifolderListResponse(MultifolderListResponseData data);
    Task RemoveMultifolderFromSettingsResponse(RemoveMultifolderFromSettingsData data);
    Task OpenMultifolderAddWizard(MultifolderAddData data);
    Task MultifolderAddResponse(MultifolderAddResponseData data);

    Task GetUseShellExtensionsResponse(UseShellExtensionsData data);

    Task SetUseShellExtensionsResponse();
}
