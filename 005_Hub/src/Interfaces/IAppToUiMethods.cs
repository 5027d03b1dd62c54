/*
 * Declares the messages the app pushes to the UI. There is one awaitable method per message, and
 * each takes no argument or exactly one payload object. IUiMessageBroker extends this interface,
 * so any class implementing the broker must also implement every member added here.
 * ResultMethodNotFound is the error whose message asks for a member here with the same name as in
 * App2Ui, so member names are part of the contract and are not free to change.
 */
using Hub.Common.MessageData;
using Hub.Common.MessageData.Multifolder;
using Hub.Common.MessageData.CameraUpload;
using System.Threading.Tasks;
using Hub.Common.MessageData.ErrorReport;
using Hub.Common.MessageData.MessageBox;

namespace Hub.Interfaces;

public interface IAppToUiMethods
{
    /// <summary>
    /// Names must match the App2Ui names exactly. Upper-case names such as
    /// INITIAL_SYNC_AVAILABLE_SPACE, and prefixed ones such as K2U_TreeViewData, are kept exactly
    /// as written.
    /// </summary>
    Task GetAvailableDriveLettersResponse(AvailableDriveLettersData data);

    Task BackupOrRestoreFinished(BackupOrRestoreFinishedResult data);
    /// <summary>
    /// Parameterless members carry no data; the call itself is the whole message.
    /// </summary>
    Task BackupAndRestoreOffline();
    Task BackupAndRestoreOnline();
    Task BackupRestoreProgressReport(BackupRestoreProgressReport data);
    Task CancelBackupOrRestoreResponse();
    Task ChangeDriveResponse(ChangeDriveResponse data);

    Task ClientInfo(ClientInfo info);
    Task ShutdownUiProcess();

    Task CreateContainerResponse(CreateContainerResponse data);
    Task CreateKeyResponse(KeyData data);
    Task CryptKeyPasswordChanged(CryptKeyPasswordChangedResult result);

    Task DecryptDataProgress(DecryptDataProgressReport data);
    Task DecryptDataResponse(DecryptDataResponse data);
    Task DeleteBackupResponse(DeleteBackupResponse data);
    Task DeleteCryptEntriesProgress(DeleteCryptEntriesProgressResponse data);
    Task DeleteCryptEntriesResponse(DeleteCryptEntriesResponse data);
    Task DeleteKeyProgress(DeleteKeyProgressReport data);
    Task DeleteKeyResponse(DeleteKeyResponse data);

    Task ExportKeyResponse(ExportKeyResponse data);

    Task SelectiveSyncEnabled();

    Task FeatureActivationResponse(FeatureData data);
    Task CloseUi();

    Task BackupConfigurationResponse(BackupConfigurationData data);
    Task DriveConfigResponse(DriveConfig data);
    Task GetErrorInfoResponse(GetErrorInfoResponse data);
    Task BackupErrorsResponse(GetBackupErrorsResponse data);
    Task RestoreErrorsResponse(GetRestoreErrorsResponse data);
    Task GetExistingBackupsResponse(GetExistingBackupsResponse data);
    /// <summary>
    /// This upper-case name must stay as is. It sits among camel-case members, but its name is the
    /// one that has to match App2Ui.
    /// </summary>
    Task INITIAL_SYNC_AVAILABLE_SPACE(InitialSyncData data);
    Task SyncErrorsUpdate(GetSyncErrorsResponse data);

    Task ImportKeyResponse(ImportKeyResult data);

    Task CryptKeyResponseData(CryptKeyData data);

    Task BackupFileTreeNodesDataResponse(BackupFileTreePathData data);
    /// <summary>
    /// FileTree and BackupFileTreeData share one payload type; the name alone separates them.
    /// </summary>
    Task FileTree(BackupFileTreeData data);
    Task BackupFileTreeData(BackupFileTreeData data);
    Task LocalCryptContainerCountResponse(LocalCryptContainerCountData data);

    Task Loading();
    /// <summary>
    /// All three login members take the same GetLoginInfoResponseData type, so only the method name
    /// tells the receiver which of the three messages arrived.
    /// </summary>
    Task GetLoginInfoResponse(GetLoginInfoResponseData infoResponseData);
    Task LoginInfoResponse(GetLoginInfoResponseData infoResponseData);
    Task LoginResponse(GetLoginInfoResponseData infoResponseData);
    Task ShowAuthenticationForm();
    Task LogoutTrigger();

    Task MediaImportEnabledState(MediaUploadData data);

    /// <summary>
    /// SyncFolderMoveResult and SyncFolderPath both carry SyncFolderPathData, so renaming either
    /// one merges or breaks their routing by name.
    /// </summary>
    Task SyncFolderMoveResult(SyncFolderPathData data);

    Task K2U_FillOnDemandTreeView(OnDemandNodesResponse data);
    Task OpenCreateShareMessage(ShareData createShareData);
    Task NudgeShareMessage(ShareData shareData);
    Task OpenSettingsMessage(OpenSettingsMessageData data);

    Task ProxySettingsData(ProxySettingsData data);

    Task RegisterBackupAndRestoreEventsOnItIsAlreadyRunning(RegisterBackupAndRestoreEventsResponse data);
    Task RestoreBackupResponse(RestoreBackupResponse data);

    Task SaveBackupConfigurationResult(SaveBackupConfigurationResultData data);
    Task K2U_SetSelectiveSyncFlag(SelectiveSyncState data);
    Task SetProxySettingsResponse(SetProxySettingsResponseData data);
    Task ConnectivityStatus(ConnectivityStatus data);
    Task SetUpDriveResponse(SetUpDriveResponseData data);
    Task INITIAL_SYNC_SETUP_RESPONSE(SetUpInitialSyncResponseData data);
    Task ShowCrashWindow(ShowCrashWindowTrigger data);
    Task ShowNotification(ShowNotificationData data);

    Task SendStorageData(StorageData data);
    Task SyncFolderPath(SyncFolderPathData data);
    Task SyncStateUpdate(SyncStatus data);
    Task CurrentSyncProgressTransferInfo(SyncTransferInfoData data);

    /// <summary>
    /// The two team folder members share TeamFolderSyncData, and the two tree view members share
    /// TreeViewData. In each pair, only the name distinguishes the messages.
    /// </summary>
    Task K2U_TeamFolderSyncActiveState(TeamFolderSyncData data);
    Task TeamFolderSyncUpdate(TeamFolderSyncData data);
    Task K2U_TreeViewData(TreeViewData data);
    Task INITIAL_SYNC_TREE_VIEW_DATA(TreeViewData data);

    Task LocaleChanged(LocaleData data);

    Task GetShareLinkResponse(GetShareLinkResponse data);
    Task ShareUpdated(UpdateShareResponse data);

    Task OnboardingUiTrigger(WelcomeTriggerData data);

    Task ConsentUiTrigger();

    Task ERROR_REPORT_ARCHIVE_CREATION_FINISHED();

    Task ErrorReportSize(ErrorReportSizeData data);

    Task RequestCommunicationWindowResponse();

    Task CreateCryptContainerFromShell(CreateCryptContainerCommand data);

    /// <summary>
    /// Folder and file share settings use the same ShareSettingsData type; the method chosen marks
    /// which kind of item it concerns.
    /// </summary>
    Task FolderShareSettings(ShareSettingsData data);
    Task FileShareSettings(ShareSettingsData data);

    Task ConsentData(ConsentData data);

    Task MarketingMessage(MarketingMessageData data);

    /// <summary>
    /// Two bare camera upload signals come first, followed by members that carry cancellation,
    /// completion, device list and progress payloads.
    /// </summary>
    Task CameraUploadTrigger();
    Task CameraUploadUIUsed();
    Task CameraUploadCancelled(CameraUploadCancelled data);
    Task CameraUploadFinished(CameraUploadFinished data);
    Task CameraUploadConnectedDevices(ConnectedDevicesResponse data);
    Task CameraUploadProgressUpdate(CameraUploadProgressReport data);
    
    /// <summary>
    /// MultifolderList and MULTIFOLDERS_INITIAL_SYNC_LIST_RESPONSE share
    /// MultifolderListResponseData, and the naming style differs between them. Both names must
    /// match App2Ui as written.
    /// </summary>
    Task MultifolderList(MultifolderListResponseData data);
    Task MULTIFOLDERS_INITIAL_SYNC_LIST_RESPONSE(MultifolderListResponseData data);
    Task RemoveMultifolderResponse(RemoveMultifolderFromSettingsData data);
    Task OpenMultifolderWizard(MultifolderAddData data);
    Task MultifolderAddResult(MultifolderAddResponseData data);

    Task GetUseShellExtensionsResponse(UseShellExtensionsData data);

    /// <summary>
    /// Unlike GetUseShellExtensionsResponse, this member carries no payload, so the UI gets no
    /// setting value back.
    /// </summary>
    Task SetUseShellExtensionsResponse();
}
