/*
 * Reports to the UI whether the API is reachable through the default proxy, as the single
 * IsConnected flag of ConnectivityStatus.
 */
using System.Threading.Tasks;
using App.Core.HubCommunication.SignalRBoilerplate;
using Core.Services;
using Hub.Common;
using Hub.Common.MessageData;

namespace App.Core.HubCommunication.Network;

public class GetConnectivityStatusAction : IHubAction
{
    private readonly IInternetConnectionService _internetConnectionService;

    public GetConnectivityStatusAction(IInternetConnectionService internetConnectionService)
    {
        _internetConnectionService = internetConnectionService;
    }

    public async Task Execute(HubActionChannel channel)
    {
        // The reply waits for the availability check to finish, and its boolean result is sent
        // unchanged.
        var responseData = new ConnectivityStatus
        {
            IsConnected = await _internetConnectionService.IsApiAvailableDefaultProxy()
        };
        
        await channel.Send(HubMessageNames.App2Ui.ConnectivityStatus, responseData);
    }
}
