/*
 * Turns app-side events into named hub messages for the UI. Each public method builds a
 * message-data object from its arguments or from an injected service where a payload is needed,
 * then sends it through the shared IHub under a fixed App2Ui message name. Methods without a
 * payload use the send overload that takes only the message name. Every method awaits its send, so
 * a failing send reaches the caller as a faulted task. Most methods also write an Info line
 * through LogCall.
 */
using App.Core.CameraUpload;
using App.Core.HubCommunication.Interfaces;
using App.Core.HubCommunication.Login;
using App.Core.Models;
using Common.Enumerations;
using Common.Logging;
using Core.MultifolderInterfaces;
using Hub.Common;
using Hub.Common.MessageData;
using Hub.Common.MessageData.CameraUpload;
using Hub.Common.MessageData.MessageBox;
using Hub.Common.MessageData.Multifolder;
using System.Runtime.CompilerServices;
using DialogReason = Hub.Common.MessageData.MessageBox.DialogReason;

namespace App.Core.HubCommunication
{
    public class AppToUiCommunicator : IAppToUiCommunicator
    {
        private readonly ILoginDataProvider _loginDataProvider;
        private readonly IHub _hub;
        private readonly ILogger _logger;

        public AppToUiCommunicator(ILoginDataProvider loginDataProvider, IHub hub, ILogger logger)
        {
            _loginDataProvider = loginDataProvider;
            _hub = hub;
            _logger = logger;
        }

        /// <summary>
        /// CallerMemberName supplies the calling method's name, so a call from SendCloseUi logs
        /// "SendCloseUi was called. " with an empty trailing detail when no additional information
        /// is passed.
        /// </summary>
        private void LogCall(string additionalInformation = "", [CallerMemberName] string? callerMemberName = null)
        {
            _logger.Info($"{callerMemberName} was called. {additionalInformation}");
        }

        public async Task OpenCreateShares(ShareData createShareData)
        {
            // The log line is written only after the send completes, so a send that throws leaves
            // no entry here, unlike the methods that log first.
            await _hub.SendMessageAsync(HubMessageNames.App2Ui.OpenCreateShareMessage, createShareData);
            LogCall();
        }

        public async Task OpenEditShare(ShareData editShareData)
        {
            // Sends under the same message name as OpenCreateShares, so only the ShareData payload
            // differs between the two calls.
            await _hub.SendMessageAsync(HubMessageNames.App2Ui.OpenCreateShareMessage, editShareData);
            LogCall();
        }

        public async Task NudgeShares(ShareData shareData)
        {
            LogCall();
            await _hub.SendMessageAsync(HubMessageNames.App2Ui.NudgeShareMessage, shareData);
        }

        public async Task SendNotification(ShowNotificationData showNotificationData)
        {
            // The notification id is logged so that a sent notification can be matched to its log
            // line.
            LogCall($"Id: {showNotificationData.NotificationId}");
            await _hub.SendMessageAsync(HubMessageNames.App2Ui.ShowNotification, showNotificationData);
        }

        public async Task SendTeamFolderSyncUpdate(TeamFolderSyncData teamFolderSyncData)
        {
            LogCall();
            await _hub.SendMessageAsync(HubMessageNames.App2Ui.TeamFolderSyncUpdate, teamFolderSyncData);
        }

        public async Task SendLogout()
        {
            LogCall();
            await _hub.SendMessageAsync(HubMessageNames.App2Ui.LogoutTrigger);
        }

        public async Task SendCloseUi()
        {
            LogCall();
            await _hub.SendMessageAsync(HubMessageNames.App2Ui.CloseUi);
        }

        /// <summary>
        /// Called without an argument, OpenAtId is sent as an empty string.
        /// </summary>
        public async Task OpenSettingsWindow(string openAtId = "")
        {
            var messageData = new OpenSettingsMessageData()
            {
                OpenAtId = openAtId
            };

            LogCall($"Open at id: {openAtId}");
            await _hub.SendMessageAsync(HubMessageNames.App2Ui.OpenSettingsMessage, messageData);
        }

        /// <summary>
        /// Info is a params array, so a call with only a reason sends an empty Info array; the
        /// reason travels as its enum name.
        /// </summary>
        public async Task SendShowErrorWindow(DialogReason reason, params string[] info)
        {
            LogCall(reason.ToString());

            var messageData = new ShowCrashWindowTrigger()
            {
                Reason = reason.ToString(),
                Info = info
            };

            await _hub.SendMessageAsync(HubMessageNames.App2Ui.ShowCrashWindow, messageData);
        }

        /// <summary>
        /// Uses the same ShowCrashWindow message and trigger type as SendShowErrorWindow but leaves
        /// Info unset, so only the reason name is sent.
        /// </summary>
        public async Task SendOpenDialogWindow(DialogReason reason)
        {
            LogCall(reason.ToString());

            var messageData = new ShowCrashWindowTrigger()
            {
                Reason = reason.ToString()
            };

            await _hub.SendMessageAsync(HubMessageNames.App2Ui.ShowCrashWindow, messageData);
        }

        public async Task SendCameraUploadCancelled(bool killWindow = false)
        {
            LogCall();
            var messageData = new CameraUploadCancelled()
            {
                KillWindow = killWindow
            };

            await _hub.SendMessageAsync(HubMessageNames.App2Ui.CameraUploadCancelled, messageData);
        }

        public async Task SendCameraUploadFinished(CameraUploadDeviceState deviceState)
        {
            LogCall();
            // A null at any link in the Device, WpdItem, Model, Value chain yields an empty
            // DeviceName instead of a null reference failure; the counts and folder path are
            // copied unchanged.
            var messageData = new CameraUploadFinished()
            {
                DeviceName = deviceState.Device?.WpdItem?.Model?.Value ?? string.Empty,
                ImportableItemsCount = deviceState.ImportableItemsCount,
                SuccessfullyImportedItemsCount = deviceState.SuccessfullyImportedItemsCount,
                ImportFolderPath = deviceState.ImportFolderPath
            };

            await _hub.SendMessageAsync(HubMessageNames.App2Ui.CameraUploadFinished, messageData);
        }

        public async Task OpenOnBoardingWindows(bool isResync, SyncFolderState syncFolderState)
        {
            // The sync folder state is sent as its enum name, and the same values are written to
            // the log line before sending.
            var messageData = new WelcomeTriggerData
            {
                IsResync = isResync,
                SyncFolderState = syncFolderState.ToString()
            };

            LogCall($"Is resync: {messageData.IsResync}. SyncFolderState: {messageData.SyncFolderState}");
            await _hub.SendMessageAsync(HubMessageNames.App2Ui.OnboardingUiTrigger, messageData);
        }

        public async Task OpenConsentWindow()
        {
            LogCall();
            await _hub.SendMessageAsync(HubMessageNames.App2Ui.ConsentUiTrigger);
        }

        public async Task EnableSelectiveSync()
        {
            LogCall();
            await _hub.SendMessageAsync(HubMessageNames.App2Ui.SelectiveSyncEnabled);
        }

        public async Task UpdateUserInfo()
        {
            LogCall();
            // The login info payload is built by the login data provider at the moment of the
            // call.
            var messageData = _loginDataProvider.CreateLoginInfoResponseData();
            await _hub.SendMessageAsync(HubMessageNames.App2Ui.LoginInfoResponse, messageData);
        }

        public async Task CreateCryptContainerFromShell(string folderPath, bool openExplorer)
        {
            var messageData = new CreateCryptContainerCommand()
            {
                FolderPath = folderPath,
                OpenExplorer = openExplorer
            };
            // The folder path is logged as the extra detail; OpenExplorer is passed through
            // unchanged.
            LogCall(folderPath);
            await _hub.SendMessageAsync(HubMessageNames.App2Ui.CreateCryptContainerFromShell, messageData);
        }

        public async Task SendMarketingMessage(MarketingMessage marketingMessage)
        {
            LogCall();
            // Only the URL, height and width are copied from the marketing message into the
            // payload.
            var messageData = new MarketingMessageData()
            {
                Url = marketingMessage.Url,
                Height = marketingMessage.Height,
                Width = marketingMessage.Width,
            };
            await _hub.SendMessageAsync(HubMessageNames.App2Ui.MarketingMessage, messageData);
        }

        public async Task SendCameraUploadTrigger()
        {
            LogCall();
            await _hub.SendMessageAsync(HubMessageNames.App2Ui.CameraUploadTrigger);
        }

        /// <summary>
        /// This sender never calls LogCall, so progress reports leave no log entries;
        /// TotalItemCount maps to ImportableItemsCount and SuccessfullyImportedItems to
        /// SuccessfullyImportedItemsCount.
        /// </summary>
        public async Task SendCameraUploadProgressReport(CameraUploadTransferResult progress)
        {
            var messageData = new CameraUploadProgressReport()
            {
                ImportableItemsCount = progress.TotalItemCount,
                SuccessfullyImportedItemsCount = progress.SuccessfullyImportedItems
            };

            await _hub.SendMessageAsync(HubMessageNames.App2Ui.CameraUploadProgressUpdate, messageData);
        }

        public async Task SendOpenMultifolderAddWizard(MultifolderAddWizardData wizardData)
        {
            LogCall();
            // The four wizard fields are copied one to one into the hub payload type.
            var messageData = new MultifolderAddData()
            {
                LocalPath = wizardData.LocalPath,
                RemotePath = wizardData.RemotePath,
                IsMerge = wizardData.IsMerge,
                IsOnboarding = wizardData.IsOnboarding
            };
            await _hub.SendMessageAsync(HubMessageNames.App2Ui.OpenMultifolderWizard, messageData);
        }
    }
}
