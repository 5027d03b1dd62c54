/*
 * Starts adding a multifolder chosen in the settings view by passing the requested path to the
 * feature context's PrepareAdd. No reply is sent from this action.
 */
using System.Threading.Tasks;
using App.Core.HubCommunication.SignalRBoilerplate;
using Core.MultifolderInterfaces;
using Hub.Common.MessageData.Multifolder;

namespace App.Core.HubCommunication.Multifolder;

public class AddMultifolderFromSettingsAction : IHubAction
{
    private readonly IMultifolderFeatureContext _multifolderFeatureContext;

    public AddMultifolderFromSettingsAction(IMultifolderFeatureContext multifolderFeatureContext)
    {
        _multifolderFeatureContext = multifolderFeatureContext;
    }

    public async Task Execute(HubActionChannel channel)
    {
        var requestData = channel.GetMessageData<AddMultifolderFromSettingsData>();
        await _multifolderFeatureContext.PrepareAdd(requestData.Path);
    }
}
