/*
 * Copies the user's key file into the directory the UI names. Any exception is logged and returned
 * as an error message instead of failing the request.
 */
using System.Threading.Tasks;
using App.Core.Crypt.UserKeyController;
using Common.Logging;
using static Hub.Common.HubMessageNames;
using Hub.Common.MessageData;
using App.Core.HubCommunication.SignalRBoilerplate;

namespace App.Core.HubCommunication.Crypt;

public class ExportKeyAction : IHubAction
{
    private readonly IUserKeyController _userKeyController;
    private readonly ILogger _logger;

    public ExportKeyAction(IUserKeyController userKeyController, ILogger logger)
    {
        _userKeyController = userKeyController;
        _logger = logger;
    }

    public async Task Execute(HubActionChannel channel)
    {
        var data = channel.GetMessageData<ExportKeyRequest>();
        var response = new ExportKeyResponse();

        try
        {
            _userKeyController.CopyKeyFileIntoDirectory(data.ExportPath);
        }
        catch (System.Exception e)
        {
            _logger.Error(e.Message, e);
            response.Errors.Add(e.Message);
        }

        // The response is sent in both cases, and an empty Errors list means the copy went
        // through.
        await channel.Send(App2Ui.ExportKeyResponse, response);
    }

}
