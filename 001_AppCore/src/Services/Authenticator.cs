/*
 * Starts authentication by asking the UI over the hub to show its authentication form; the
 * returned task finishes when the hub send does.
 */
using System.Threading.Tasks;
using App.Core.HubCommunication.Interfaces;
using Hub.Common;

namespace App.Core.Services;

public class Authenticator : IAuthenticator
{
    private readonly IHub _hub;

    public Authenticator(IHub hub)
    {
        _hub = hub;
    }

    public async Task PerformAuthentication()
    {
        await _hub.SendMessageAsync(HubMessageNames.App2Ui.ShowAuthenticationForm);
    }
}
