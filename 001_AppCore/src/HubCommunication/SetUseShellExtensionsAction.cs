/*
 * Applies the UI's shell extension choice: reads the payload, stores the value in the settings
 * service, saves it, and only after saving sends an empty SetUseShellExtensionsResponse.
 */
using System.Threading.Tasks;
using App.Core.HubCommunication.SignalRBoilerplate;
using Common.Services.SettingsService;
using Hub.Common;
using Hub.Common.MessageData;

namespace App.Core.HubCommunication;

public class SetUseShellExtensionsAction : IHubAction
{
    private readonly ISettingsService _settingsService;

    public SetUseShellExtensionsAction(ISettingsService settingsService)
    {
        _settingsService = settingsService;
    }

    public async Task Execute(HubActionChannel channel)
    {
        var messageData = channel.GetMessageData<UseShellExtensionsData>();

        _settingsService.UseShellExtensions = messageData.UseShellExtensions;
        _settingsService.Save();

        await channel.Send(HubMessageNames.App2Ui.SetUseShellExtensionsResponse);
    }
}
