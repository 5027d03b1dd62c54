/*
 * Runs the delete controller's local-user-context deletion on a thread-pool task and awaits it. It
 * reads nothing from the channel and sends no reply.
 */
using App.Core.DeleteDb;
using App.Core.HubCommunication.SignalRBoilerplate;

namespace App.Core.HubCommunication.DeleteDb;

public class DeleteLocalUserContextAction : IHubAction
{
    private readonly IDeleteDbController _deleteDbController;

    public DeleteLocalUserContextAction(IDeleteDbController deleteDbController)
    {
        _deleteDbController = deleteDbController;
    }

    public async Task Execute(HubActionChannel channel)
    {
        await Task.Run(() => {
            _deleteDbController.HandleDeleteLocalUserContextRequest();
        });
    }
}
