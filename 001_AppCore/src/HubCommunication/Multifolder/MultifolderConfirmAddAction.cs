/*
 * Confirms a pending multifolder add. The feature context's ConfirmAdd processes the requested
 * local path, and the returned MultifolderAddResult is logged with the path and then reported
 * back.
 */
using System.Threading.Tasks;
using App.Core.HubCommunication.SignalRBoilerplate;
using Common.Logging;
using Core.MultifolderInterfaces;
using Hub.Common;
using Hub.Common.MessageData.Multifolder;

namespace App.Core.HubCommunication.Multifolder;

public class MultifolderConfirmAddAction :IHubAction
{
    private readonly IMultifolderFeatureContext _multifolderFeatureContext;
    private readonly ILogger _logger;

    public MultifolderConfirmAddAction(IMultifolderFeatureContext multifolderFeatureContext, ILogger logger)
    {
        _multifolderFeatureContext = multifolderFeatureContext;
        _logger = logger;
    }

    public async Task Execute(HubActionChannel channel)
    {
        var requestData = channel.GetMessageData<MultifolderConfirmAddData>();
        MultifolderAddResult result = await _multifolderFeatureContext.ConfirmAdd(requestData.LocalPath);
        _logger.Info($"Confirm add {requestData.LocalPath} result: {result}");

        // This is the same message and payload as the merge confirmation. AddResult holds the
        // result as its enum name in text, so outcomes are told apart by string.
        await channel.Send(HubMessageNames.App2Ui.MultifolderAddResult, new MultifolderAddResponseData
        {
            AddResult =result.ToString()
        });
    }
}
