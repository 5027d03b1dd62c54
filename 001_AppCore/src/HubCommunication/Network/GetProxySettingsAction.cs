/*
 * Sends the current proxy configuration to the UI. Username and password come from the app
 * credential store. Server, port, the login requirement and the three mode flags come from the
 * settings service.
 */
using System.Threading.Tasks;
using App.Core.HubCommunication.SignalRBoilerplate;
using Common.AppCredentialManagement;
using Common.Services.SettingsService;
using Hub.Common;
using Hub.Common.MessageData;

namespace App.Core.HubCommunication.Network;

public class GetProxySettingsAction : IHubAction
{
    private readonly ISettingsService _settingsService;
    private readonly IAppCredentials _appCredentials;
    
    public GetProxySettingsAction(ISettingsService settingsService, IAppCredentials appCredentials)
    {
        _settingsService = settingsService;
        _appCredentials = appCredentials;
    }
    
    public async Task Execute(HubActionChannel channel)
    {
        // The three mode flags are copied as stored, with no check that exactly one of them is
        // set.
        var responseData = new ProxySettingsData()
        {
            UserName = _appCredentials.GetProxyUsername(),
            Password = _appCredentials.GetProxyPassword(),
            Port = _settingsService.ProxyPort,
            Server = _settingsService.ProxyServer,
            RequiresPassword = _settingsService.UseProxyLogin,
            UseAutoProxy = _settingsService.UseAutoProxy,
            UseManualProxy = _settingsService.UseManualProxy,
            UseNoProxy = _settingsService.UseNoProxy
        };
        
        await channel.Send(HubMessageNames.App2Ui.ProxySettingsData, responseData);
    }
}
