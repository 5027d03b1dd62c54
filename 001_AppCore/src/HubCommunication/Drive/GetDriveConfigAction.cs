/*
 * Reports the current user's drive configuration to the UI. When a WebDAV configuration exists, it
 * sends the configured drive letter and whether the password repository holds a WebDAV credential
 * for the user's alias. Otherwise it sends only IsConfigured set to false.
 */
using App.Core.HubCommunication.SignalRBoilerplate;
using App.Core.WebDav.Configuration;
using Common.PasswordManagement;
using Common.UserManagement;
using Hub.Common;
using Hub.Common.MessageData;

namespace App.Core.HubCommunication.Drive;

public class GetDriveConfigAction : IHubAction
{
    private readonly IWebDavManager _webDavManager;
    private readonly IUserCache _userCache;
    private readonly IPasswordRepository _passwordRepository;

    public GetDriveConfigAction(IWebDavManager webDavManager, IUserCache userCache, IPasswordRepository passwordRepository)
    {
        _webDavManager = webDavManager;
        _userCache = userCache;
        _passwordRepository = passwordRepository;
    }

    public async Task Execute(HubActionChannel channel)
    {
        var driveConfig = new DriveConfig();

        var (config,_) = _webDavManager.GetWebDavConfigurationForCurrentUser();
        if (config != null)
        {
            var currentUser = _userCache.GetCurrentUser();
            // HasPassword reflects whether the repository returns a credential for this alias,
            // independent of what the configuration object holds.
            var credential = _passwordRepository.GetWebDavCredential(currentUser.Alias);

            driveConfig.IsConfigured = true;
            driveConfig.DriveLetter = config.DriveLetter;
            driveConfig.HasPassword = credential != null;
        }
        else
        {
            driveConfig.IsConfigured = false;
        }

        await channel.Send(HubMessageNames.App2Ui.DriveConfigResponse, driveConfig);
    }
}
