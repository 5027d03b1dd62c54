/*
 * Handles logout from the settings view. Loading is sent to the UI, then the session logs out with
 * a fixed reason text; no reply is sent here.
 */
using System.Threading.Tasks;
using App.Core.HubCommunication.SignalRBoilerplate;
using App.Core.Services;
using Hub.Common;

namespace App.Core.HubCommunication.Login;

public class LogoutAction : IHubAction
{
    private readonly ISession _session;

    public LogoutAction(ISession session)
    {
        _session = session;
    }

    public async Task Execute(HubActionChannel channel)
    {
        await channel.Send(HubMessageNames.App2Ui.Loading);
        _session.Logout("Logout from SettingsView");
    }
}
