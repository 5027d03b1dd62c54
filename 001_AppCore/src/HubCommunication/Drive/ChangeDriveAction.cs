/*
 * Handles a UI request to change or remove the current user's WebDAV drive. It first deletes the
 * existing drive. If the request asks for removal, it also deletes the saved configuration.
 * Otherwise it recreates the drive with the requested letter and a resolved password, then saves
 * the configuration. Each branch tells the state context what changed and shows a settings
 * notification. On success the UI gets a DriveConfig update before the ChangeDriveResponse, and
 * failures are turned into a response carrying an error name.
 */
using System.Security;
using App.Core.HubCommunication.SignalRBoilerplate;
using App.Core.Notifications;
using App.Core.WebDav.Configuration;
using App.Core.WebDav.StateMachine;
using Common.Extensions;
using Common.Logging;
using Hub.Common;
using Hub.Common.MessageData;

namespace App.Core.HubCommunication.Drive;

public class ChangeDriveAction : IHubAction
{
    private readonly IWebDavManager _webDavManager;
    private readonly ILogger _logger;
    private readonly IWebDavStateContext _webDavStateContext;
    private readonly IUiNotificationService _uiNotificationService;

    public ChangeDriveAction(IWebDavManager webDavManager, ILogger logger, IWebDavStateContext webDavStateContext, IUiNotificationService uiNotificationService)
    {
        _webDavManager = webDavManager;
        _logger = logger;
        _webDavStateContext = webDavStateContext;
        _uiNotificationService = uiNotificationService;
    }

    public async Task Execute(HubActionChannel channel)
    {
        var request = channel.GetMessageData<ChangeDriveRequest>();
        var response = new ChangeDriveResponse();

        _logger.Info(nameof(ChangeDriveAction));

        try
        {
            // This runs before either branch, so a letter change and a removal both start from an
            // unmapped drive. If a later step throws, the deletion is not undone here.
            _webDavManager.DeleteWebDavDriveForCurrentUser();

            if (!request.RemoveDrive)
            {
                var password = GetPassword(request);
                // Creating comes before saving, so a failed mapping, for example an
                // InvalidPasswordException, skips the save, the state change and the notification.
                _webDavManager.CreateWebDavDrive(request.DriveLetter, password, request.StorePassword, isAutoStartup: false);
                _webDavManager.SaveWebDavConfiguration(request.DriveLetter, password, request.StorePassword);
                _webDavStateContext.ConfigurationUpdated();
                _uiNotificationService.ShowSettingsConfigUpdateSuccess();
            }
            else
            {
                _webDavManager.DeleteWebDavConfigurationForCurrentUser();
                _webDavStateContext.ConfigurationDeleted();
                _uiNotificationService.ShowSettingsConfigDeletionSuccess();
            }
            
            // IsSuccess is set before SendUpdate. If that send throws, the general catch resets it
            // to false.
            response.IsSuccess = true;
            await SendUpdate(request, channel);
        }
        catch (InvalidPasswordException e)
        {
            _logger.Info(e.Message);
            // DefineError also clears IsSuccess, so this branch needs no separate assignment.
            DefineError(response, Hub.Common.MessageData.ChangeDriveResponse.ChangeDriveResponseErrorType.InvalidCredential);
        }
        catch(BadNetNameException)
        {
            response.IsSuccess = false;
            DefineError(response, Hub.Common.MessageData.ChangeDriveResponse.ChangeDriveResponseErrorType.BadDriveLetter);
        }
        catch(Exception e)
        {
            _logger.Error(e.Message, e);
            response.IsSuccess = false;
        }
        // This send is reached on every path, including each caught error, so the UI receives a
        // ChangeDriveResponse unless this send itself throws.
        await channel.Send<ChangeDriveResponse>(HubMessageNames.App2Ui.ChangeDriveResponse, response);
    }

    /// <summary>
    /// Marks the response as failed and stores the enum member's name as the error text. For
    /// example, BadDriveLetter becomes the string "BadDriveLetter".
    /// </summary>
    private static void DefineError(Hub.Common.MessageData.ChangeDriveResponse response, ChangeDriveResponse.ChangeDriveResponseErrorType errorType)
    {
        response.IsSuccess = false;
        response.Error = errorType.ToString();
    }

    /// <summary>
    /// Picks the password in priority order: a non-empty request password, then the password from
    /// the stored configuration if one exists, and otherwise an empty SecureString. The
    /// configuration is fetched even when the request password wins.
    /// </summary>
    private SecureString GetPassword(ChangeDriveRequest request)
    {
        var (_,config) = _webDavManager.GetWebDavConfigurationForCurrentUser();
        
        if (!string.IsNullOrEmpty(request.Password))
        {
            return request.Password.ToSecureString();
        }

        if(config != null && string.IsNullOrEmpty(request.Password))
        {
            return config.Password;
        }

        return string.Empty.ToSecureString();
    }

    /// <summary>
    /// Builds the DriveConfig that the UI displays. A removal is reported as unconfigured.
    /// Otherwise it reports the new letter, with HasPassword taken from the request's StorePassword
    /// flag rather than read back from storage.
    /// </summary>
    private static async Task SendUpdate(ChangeDriveRequest request, HubActionChannel hubActionChannel)
    {
        var driveConfig = new DriveConfig();
        if(request.RemoveDrive)
        {
            driveConfig.IsConfigured = false;
        }
        else
        {
            driveConfig.IsConfigured = true;
            driveConfig.DriveLetter = request.DriveLetter;
            driveConfig.HasPassword = request.StorePassword;
        }
        
        await hubActionChannel.Send(HubMessageNames.App2Ui.DriveConfigResponse, driveConfig);
    }
}
