/*
 * Answers the UI's request for login endpoints. It sends the configured redirect URI, plus an
 * authorization URI built from the current UI language, as ClientInfo.
 */
using System.Threading.Tasks;
using App.Core.HubCommunication.SignalRBoilerplate;
using App.Core.Services;
using Common.Services;
using Hub.Common;
using Hub.Common.MessageData;

namespace App.Core.HubCommunication.Login;

public class GetClientInfoAction : IHubAction
{
    private readonly IApiConfiguration _apiConfiguration;
    private readonly ICultureService _cultureService;

    public GetClientInfoAction(IApiConfiguration apiConfiguration, ICultureService cultureService)
    {
        _apiConfiguration = apiConfiguration;
        _cultureService = cultureService;
    }
    
    public async Task Execute(HubActionChannel channel)
    {
        var currentCulture = _cultureService.GetCultureInfo().TwoLetterISOLanguageName;
        // AuthorizeUri is a composite format template. A "de-DE" culture yields "de", so a
        // template ending in "?lang={0}" becomes "?lang=de". A placeholder index above 0 makes
        // string.Format throw FormatException.
        var clientInfo = new ClientInfo
        {
            RedirectUri = _apiConfiguration.RedirectUri,
            AuthorizationUri = string.Format(_apiConfiguration.AuthorizeUri, currentCulture)
        };
        
        await channel.Send(HubMessageNames.App2Ui.ClientInfo, clientInfo);
    }
}
