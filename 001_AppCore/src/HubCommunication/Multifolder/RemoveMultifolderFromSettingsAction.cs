/*
 * Removes a multifolder at the UI's request. Success is reported by echoing the request payload
 * back with IsSuccessful set. While the session is still initializing, the onboarding removal is
 * used; otherwise the regular asynchronous removal runs.
 */
using System;
using System.Threading.Tasks;
using App.Core.HubCommunication.SignalRBoilerplate;
using App.Core.Services;
using Common.Logging;
using Core.MultifolderInterfaces;
using Hub.Common;
using Hub.Common.MessageData.Multifolder;

namespace App.Core.HubCommunication.Multifolder;

public class RemoveMultifolderFromSettingsAction : IHubAction
{
    private readonly IMultifolderFeatureContext _multifolderFeatureContext;
    private readonly ILogger _logger;
    private readonly ISession _session;

    public RemoveMultifolderFromSettingsAction(IMultifolderFeatureContext multifolderFeatureContext, ILogger logger, ISession session)
    {
        _multifolderFeatureContext = multifolderFeatureContext;
        _logger = logger;
        _session = session;
    }

    
    public async Task Execute(HubActionChannel channel)
    {
        var requestData = channel.GetMessageData<RemoveMultifolderFromSettingsData>();
        try
        {
            // During initialization the onboarding-specific removal is chosen; unlike Remove, it
            // is synchronous and not awaited.
            if (_session.IsInitializing)
            {
                _multifolderFeatureContext.RemoveFromOnboarding(requestData.Path);
            }
            else
            {
                await _multifolderFeatureContext.Remove(requestData.Path);
            }
            requestData.IsSuccessful = true;
        }
        catch (Exception ex)
        {
            // An exception from either removal marks the reply as failed and is logged. The
            // response is still sent below.
            requestData.IsSuccessful = false;
            _logger.Error(ex.Message, ex);
        }
        
        await channel.Send(HubMessageNames.App2Ui.RemoveMultifolderResponse, requestData);
    }
}
