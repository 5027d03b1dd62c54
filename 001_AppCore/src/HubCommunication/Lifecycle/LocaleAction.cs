/*
 * Sends the UI the culture service's current language as a two-letter ISO code in a LocaleChanged
 * message, for example "de" for the de-DE culture.
 */
using App.Core.HubCommunication.SignalRBoilerplate;
using App.Core.Services;
using Hub.Common;
using Hub.Common.MessageData;

namespace App.Core.HubCommunication.Lifecycle;

public class LocaleAction : IHubAction
{
    private readonly ICultureService _cultureService;

    public LocaleAction(ICultureService cultureService)
    {
        _cultureService = cultureService;
    }

    public async Task Execute(HubActionChannel channel)
    {
        var cultureInfo = _cultureService.GetCultureInfo();

        await channel.Send(HubMessageNames.App2Ui.LocaleChanged, new LocaleData { Locale = cultureInfo.TwoLetterISOLanguageName});
    }
}
