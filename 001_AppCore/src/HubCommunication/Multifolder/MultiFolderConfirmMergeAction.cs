/*
 * Completes a multifolder add that needs merging. ConfirmMerge runs for the requested local path,
 * and the outcome is logged and reported to the UI. It uses the same MultifolderAddResult message
 * as MultifolderConfirmAddAction, so the UI receives both confirmations in one format.
 */
using System.Threading.Tasks;
using App.Core.HubCommunication.SignalRBoilerplate;
using Common.Logging;
using Core.MultifolderInterfaces;
using Hub.Common;
using Hub.Common.MessageData.Multifolder;

namespace App.Core.HubCommunication.Multifolder;

public class MultiFolderConfirmMergeAction :IHubAction
{
    private readonly IMultifolderFeatureContext _multifolderFeatureContext;
    private readonly ILogger _logger;

    public MultiFolderConfirmMergeAction(IMultifolderFeatureContext multifolderFeatureContext, ILogger logger)
    {
        _multifolderFeatureContext = multifolderFeatureContext;
        _logger = logger;
    }

    public async Task Execute(HubActionChannel channel)
    {
        var requestData = channel.GetMessageData<MultifolderConfirmMergeData>();
        MultifolderAddResult result = await _multifolderFeatureContext.ConfirmMerge(requestData.LocalPath);
        _logger.Info($"Confirm merge {requestData.LocalPath} result: {result}");

        // AddResult carries the enum member's name from ToString, not its numeric value.
        await channel.Send(HubMessageNames.App2Ui.MultifolderAddResult, new MultifolderAddResponseData
        {
            AddResult = result.ToString()
        });
    }
}
