/*
 * Answers the UI's query for the shell extension setting by reading it from the settings service
 * and sending it back on the same channel as a GetUseShellExtensionsResponse.
 */
using App.Core.HubCommunication.SignalRBoilerplate;
using Common.Services.SettingsService;
using Hub.Common;
using Hub.Common.MessageData;
using System.Threading.Tasks;

namespace App.Core.HubCommunication;

public class GetUseShellExtensions : IHubAction
{
    private readonly ISettingsService _settingsService;

    public GetUseShellExtensions(ISettingsService settingsService)
    {
        _settingsService = settingsService;
    }

    public async Task Execute(HubActionChannel channel)
    {
        var messageData = new UseShellExtensionsData 
        { UseShellExtensions = _settingsService.UseShellExtensions };
        await channel.Send(HubMessageNames.App2Ui.GetUseShellExtensionsResponse, messageData);

    }
}
