/*
 * Handles a login request from the UI. Loading is sent first, then the LoginData payload is
 * checked. A usable code is exchanged through the OAuth service, and the session then finishes its
 * post-login initialization. Whatever happened, the current login info is sent back as
 * LoginResponse.
 */
using System;
using System.Threading.Tasks;
using App.Core.HubCommunication.SignalRBoilerplate;
using App.Core.Services;
using Common.Logging;
using Hub.Common;
using Hub.Common.MessageData;

namespace App.Core.HubCommunication.Login;

public class LoginAction : IHubAction
{
    private readonly IOAuthService _oAuthService;
    private readonly ISession _session;
    private readonly ILoginDataProvider _loginDataProvider;
    private readonly ILogger _logger;

    public LoginAction(IOAuthService oAuthService, ISession session, ILoginDataProvider loginDataProvider, ILogger logger)
    {
        _oAuthService = oAuthService;
        _session = session;
        _loginDataProvider = loginDataProvider;
        _logger = logger;
    }

    public async Task Execute(HubActionChannel channel)
    {
        await channel.Send(HubMessageNames.App2Ui.Loading);
        var loginData = channel.GetMessageData<LoginData>();

        if (CanLoginWith(loginData))
        {
            await DoLoginInternal(loginData);
        }

        // Sent on every path, including a rejected code or a failed authorization. The provider
        // reads the user cache at this moment, so the reply reflects the outcome of the steps
        // above.
        await channel.Send(HubMessageNames.App2Ui.LoginResponse, _loginDataProvider.CreateLoginInfoResponseData());
    }

    private bool CanLoginWith(LoginData data)
    {
        // Rejects a null payload, a null or empty code, and the literal text "null". The
        // comparison is case-sensitive, so "NULL" passes.
        if (string.IsNullOrEmpty(data?.LoginCode) || data.LoginCode.Equals("null"))
        {
            return false;
        }

        return true;
    }

    private async Task DoLoginInternal(LoginData data)
    {
        // An authorization failure is only logged. Execution falls through, and initialization
        // after login is still attempted.
        try
        {
            await _oAuthService.Authorize(data.LoginCode);
        }
        catch (Exception ex)
        {
            _logger.Error(ex.Message, ex);
        }

        try
        {
            // Exceptions from initialization go to the session's own handler rather than being
            // logged here.
            await _session.ContinueInitializationAfterLogin();
        }
        catch (Exception e)
        {
            await _session.HandleException(e);
        }
    }
}
