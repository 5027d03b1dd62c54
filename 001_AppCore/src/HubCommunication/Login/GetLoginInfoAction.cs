/*
 * Replies to the UI's login-info request. The provider assembles the data, its logged-in flag and
 * alias are logged, and the same object is sent back as GetLoginInfoResponse.
 */
using System.Threading.Tasks;
using App.Core.HubCommunication.SignalRBoilerplate;
using Common.Logging;
using Core.Crypt;
using Hub.Common;
using Hub.Common.MessageData;

namespace App.Core.HubCommunication.Login;

public class GetLoginInfoAction : IHubAction
{
    private readonly ILogger _logger;
    private readonly ILoginDataProvider _loginDataProvider;

    public GetLoginInfoAction(ILogger logger, ILoginDataProvider loginDataProvider)
    {
        _logger = logger;
        _loginDataProvider = loginDataProvider;
    }

    public async Task Execute(HubActionChannel channel)
    {
        // With no cached user the provider returns a default object. The log line and the reply
        // then carry default values instead of failing.
        var loginInfo = _loginDataProvider.CreateLoginInfoResponseData();
        _logger.Info($@"Requested getLoginInfoData: isLoggedIn: {loginInfo.IsLoggedIn} " +
                     $@"Alias: {loginInfo.Alias}");
        await channel.Send(HubMessageNames.App2Ui.GetLoginInfoResponse, loginInfo);
    }
}
