/*
 * Declares the app-side calls toward the UI. Every member returns a Task, so callers can await
 * each send or open request. Parameters range from none to share, camera upload, marketing,
 * notification and dialog data.
 */
using App.Core.CameraUpload;
using App.Core.Models;
using Common.Enumerations;
using Core.MultifolderInterfaces;
using Hub.Common.MessageData;
using Hub.Common.MessageData.MessageBox;

namespace App.Core.HubCommunication
{
    public interface IAppToUiCommunicator
    {
        Task CreateCryptContainerFromShell(string folderPath, bool openExplorer);

        Task EnableSelectiveSync();

        Task NudgeShares(ShareData shareData);

        Task OpenConsentWindow();

        Task OpenCreateShares(ShareData createShareData);

        Task OpenEditShare(ShareData editShareData);

        Task OpenOnBoardingWindows(bool isResync, SyncFolderState syncFolderState);

        /// <summary>
        /// openAtId is optional, so callers may open the settings window without naming a target.
        /// </summary>
        Task OpenSettingsWindow(string openAtId = "");

        /// <summary>
        /// killWindow is optional and defaults to false.
        /// </summary>
        Task SendCameraUploadCancelled(bool killWindow = false);

        Task SendCameraUploadFinished(CameraUploadDeviceState deviceState);

        Task SendCameraUploadProgressReport(CameraUploadTransferResult deviceState);

        Task SendCameraUploadTrigger();

        Task SendCloseUi();

        Task SendLogout();

        Task SendMarketingMessage(MarketingMessage marketingMessage);
        Task SendNotification(ShowNotificationData showNotificationData);
        Task SendOpenDialogWindow(DialogReason reason);
        Task SendOpenMultifolderAddWizard(MultifolderAddWizardData wizardData);

        /// <summary>
        /// infos is a params array, so callers may pass zero or more extra strings after the
        /// reason.
        /// </summary>
        Task SendShowErrorWindow(DialogReason reason, params string[] infos);

        Task SendTeamFolderSyncUpdate(TeamFolderSyncData teamFolderSyncData);

        Task UpdateUserInfo();
    }
}
