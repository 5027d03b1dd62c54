/*
 * Handles the UI's drive setup request. It maps a WebDAV drive with the requested letter and
 * password, saves the configuration, notifies the state context and shows a success notification.
 * On success it sends a DriveConfig update before the SetUpDriveResponse. Exceptions become a
 * failed response, with a separate flag for an invalid password.
 */
using App.Core.HubCommunication.SignalRBoilerplate;
using App.Core.Notifications;
using App.Core.WebDav.Configuration;
using App.Core.WebDav.StateMachine;
using Common.Extensions;
using Common.Logging;
using Hub.Common;
using Hub.Common.MessageData;

namespace App.Core.HubCommunication.Drive;

public class SetUpDriveAction : IHubAction
{
    private readonly IWebDavManager _webDavManager;
    private readonly IWebDavStateContext _webDavStateContext;
    private readonly ILogger _logger;
    private readonly IUiNotificationService _uiNotificationService;

    public SetUpDriveAction(IWebDavManager webDavManager, ILogger logger, IWebDavStateContext webDavStateContext, IUiNotificationService uiNotificationService)
    {
        _webDavManager = webDavManager;
        _logger = logger;
        _webDavStateContext = webDavStateContext;
        _uiNotificationService = uiNotificationService;
    }

    public async Task Execute(HubActionChannel channel)
    {
        var requestData = channel.GetMessageData<SetUpDriveRequestData>();
        // SetUpDrive catches every exception and turns it into response data, so the send below
        // runs on both success and failure.
        var responseData = await SetUpDrive(requestData, channel);
        await channel.Send(HubMessageNames.App2Ui.SetUpDriveResponse, responseData);
    }

    private async Task<SetUpDriveResponseData> SetUpDrive(SetUpDriveRequestData requestData, HubActionChannel hubActionChannel)
    {
        try
        {
            _logger.Info(nameof(SetUpDrive));

            CreateDriveAndSaveConfiguration(requestData);

            await SendUpdate(requestData, hubActionChannel);

            return new SetUpDriveResponseData { Success = true };
        }
        catch (InvalidPasswordException e)
        {
            _logger.Error($"{nameof(SetUpDriveAction)} failed to create drive", e.Message, null);
            // PasswordInvalid lets the UI tell a wrong password apart from other failures, which
            // return only Success set to false.
            return new SetUpDriveResponseData { Success = false, PasswordInvalid = true };
        }
        catch (Exception e)
        {
            _logger.Error($"{nameof(SetUpDriveAction)} failed to create drive", e);
            return new SetUpDriveResponseData { Success = false };
        }
    }

    private void CreateDriveAndSaveConfiguration(SetUpDriveRequestData requestData)
    {
        var driveLetter = requestData.DriveLetter;
        // The request's plain-text password is converted once, and the same SecureString is passed
        // to both the create call and the save call.
        var sharePassword = requestData.DrivePassword.ToSecureString();
        var rememberDriveSetup = requestData.RememberDriveSetup;

        // Creating comes before saving, so a failed mapping stores no configuration and fires
        // neither the state change nor the notification.
        _webDavManager.CreateWebDavDrive(driveLetter, sharePassword, rememberDriveSetup, isAutoStartup: false);
        _webDavManager.SaveWebDavConfiguration(driveLetter, sharePassword, rememberDriveSetup);
        _webDavStateContext.ConfigurationSaved();
        _uiNotificationService.ShowSettingsConfigSaveSuccess();
    }

    private static async Task SendUpdate(SetUpDriveRequestData requestData, HubActionChannel hubActionChannel)
    {
        // HasPassword follows RememberDriveSetup, the same flag that was passed as the store
        // option when creating and saving the drive.
        var driveConfig = new DriveConfig
        {
            IsConfigured = true,
            DriveLetter = requestData.DriveLetter,
            HasPassword = requestData.RememberDriveSetup
        };

        await hubActionChannel.Send(HubMessageNames.App2Ui.DriveConfigResponse, driveConfig);
    }
}
