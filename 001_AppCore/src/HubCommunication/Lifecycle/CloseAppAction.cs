/*
 * Shuts the app down on request. It first asks the UI process to shut down, then deregisters the
 * UI-exited event and closes the app, whether or not that message could be sent.
 */
using App.Core.App;
using App.Core.HubCommunication.LifetimeManagement;
using App.Core.HubCommunication.SignalRBoilerplate;
using Hub.Common;
using Common.Logging;

namespace App.Core.HubCommunication.Lifecycle;

public class CloseAppAction : IHubAction
{
    private readonly IAppHelperService _appHelperService;
    private readonly ILogger _logger;
    private readonly IUxConnectionsCoordinator _uxConnectionsCoordinator;

    public CloseAppAction(IAppHelperService appHelperService, ILogger logger, IUxConnectionsCoordinator uxConnectionsCoordinator)
    {
        _appHelperService = appHelperService;
        _logger = logger;
        _uxConnectionsCoordinator = uxConnectionsCoordinator;
    }

    public async Task Execute(HubActionChannel channel)
    {
        _logger.Debug("Shutdown Action called on App");

        try
        {
            await channel.Send(HubMessageNames.App2Ui.ShutdownUiProcess);
        }
        catch
        {
            // ignored
        }
        finally
        {
            // These steps sit in finally, after a catch that swallows send errors, so a failed
            // send never prevents deregistration or CloseApp.
            _uxConnectionsCoordinator.DeRegisterUiExitedEvent();
            _appHelperService.CloseApp();
        }
    }
}
