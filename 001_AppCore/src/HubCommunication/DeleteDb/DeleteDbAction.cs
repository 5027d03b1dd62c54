/*
 * Runs the delete controller's database-deletion handler on a thread-pool task and awaits it. The
 * channel is not read and no reply is sent back.
 */
using App.Core.DeleteDb;
using App.Core.HubCommunication.SignalRBoilerplate;

namespace App.Core.HubCommunication.DeleteDb;

public class DeleteDbAction : IHubAction
{
    private readonly IDeleteDbController _deleteDbController;

    public DeleteDbAction(IDeleteDbController deleteDbController)
    {
        _deleteDbController = deleteDbController;
    }

    public async Task Execute(HubActionChannel channel)
    {
        await Task.Run(() =>
        {
            _deleteDbController.HandleDeleteDbRequest();
        });
        
    }
}
