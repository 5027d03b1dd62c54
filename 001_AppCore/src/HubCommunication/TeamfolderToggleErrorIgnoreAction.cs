/*
 * Lets the user dismiss a failed team folder sync toggle by passing the acknowledgment to the
 * controller; Execute awaits nothing and sends no reply.
 */
using App.Core.HubCommunication.SignalRBoilerplate;
using App.Core.Services;
using Hub.Common;

namespace App.Core.HubCommunication;

public class TeamfolderToggleErrorIgnoreAction : IHubAction
{
    private readonly ITeamFolderSyncController _teamFolderSyncController;

    public TeamfolderToggleErrorIgnoreAction(ITeamFolderSyncController teamFolderSyncController)
    {
        _teamFolderSyncController = teamFolderSyncController;
    }

    public async Task Execute(HubActionChannel channel)
    {
        _teamFolderSyncController.UserAcknowledgedTeamFolderSyncStateChangeFailed();
    }
}
