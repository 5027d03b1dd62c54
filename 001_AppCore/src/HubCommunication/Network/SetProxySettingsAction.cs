/*
 * Applies proxy settings submitted by the UI. A copy of the stored settings is updated from the
 * payload, turned into ProxySettings with the submitted credentials, and tried through the proxy
 * service. Only if applying succeeds are the credentials and settings saved and the submitted data
 * echoed back. Otherwise the reply carries the stored values and IsSuccess false.
 */
using System.Threading.Tasks;
using App.Core.HubCommunication.SignalRBoilerplate;
using Common.AppCredentialManagement;
using Common.Services.SettingsService;
using Core.Services;
using Hub.Common;
using Hub.Common.MessageData;

namespace App.Core.HubCommunication.Network;

public class SetProxySettingsAction : IHubAction
{
    private readonly ISettingsService _settingsService;
    private readonly IProxyService _proxyService;
    private readonly IAppCredentials _appCredentials;

    public SetProxySettingsAction(ISettingsService settingsService, IProxyService proxyService, IAppCredentials appCredentials)
    {
        _settingsService = settingsService;
        _proxyService = proxyService;
        _appCredentials = appCredentials;
    }
    
    public async Task Execute(HubActionChannel channel)
    {
        var data = channel.GetMessageData<ProxySettingsData>();
        // Working on a copy leaves the stored settings untouched until the proxy has been applied.
        // On failure the copy is simply dropped.
        var settings = _settingsService.GetSettingsCopy();
        
        settings.ProxyPort = data.Port;
        settings.ProxyServer = data.Server;
        settings.UseProxyLogin = data.RequiresPassword;
        settings.UseManualProxy = data.UseManualProxy;
        settings.UseNoProxy = data.UseNoProxy;
        settings.UseAutoProxy = data.UseAutoProxy;
        var response = new SetProxySettingsResponseData();
        var proxySettings = GetProxySettings(settings, data);
        
        // Credentials travel only inside ProxySettings up to here; they are stored only after this
        // apply step succeeds.
        if (await _proxyService.TryToApplyProxySettings(proxySettings))
        {
            SaveProxyCredentials(settings, data);
            _settingsService.SetAndSaveSettings(settings);
            response.Data = data;
            response.IsSuccess = true;
        }
        else
        {
            // Rebuilt from the settings service, which still holds the previous values. UserName
            // and Password are not set here, so a failed attempt returns no credentials.
            var settingsData = new ProxySettingsData()
            {
                Port = _settingsService.ProxyPort,
                Server = _settingsService.ProxyServer,
                RequiresPassword = _settingsService.UseProxyLogin,
                UseAutoProxy = _settingsService.UseAutoProxy,
                UseManualProxy = _settingsService.UseManualProxy,
                UseNoProxy = _settingsService.UseNoProxy
            };
            
            response.Data = settingsData;
            response.IsSuccess = false;
        }
        
        await channel.Send(HubMessageNames.App2Ui.SetProxySettingsResponse, response);
    }

    private ProxySettings GetProxySettings(Settings settings, ProxySettingsData data)
    {
        // SettingsToProxySettings reads the modified copy, so the new server, port and mode flags
        // are what gets tried. The payload's credentials are added on top.
        var proxySettings = _proxyService.SettingsToProxySettings(settings);
        proxySettings.ProxyUsername = data.UserName;
        proxySettings.ProxyPassword = data.Password;
        
        return proxySettings;
    }

    private void SaveProxyCredentials(Settings settings, ProxySettingsData data)
    {
        // For automatic or no proxy, stored credentials are overwritten with empty strings. In
        // every other case the submitted pair is stored, whatever RequiresPassword says.
        if (settings.UseAutoProxy || settings.UseNoProxy)
        {
            _appCredentials.SetProxyCredentials(string.Empty, string.Empty);
        }
        else
        {
            _appCredentials.SetProxyCredentials(data.UserName, data.Password);
        }
    }
}
