/*
 * Fetches the current consent from the consent manager and sends it to the UI as a ConsentData
 * message, without changing it.
 */
using App.Core.HubCommunication.SignalRBoilerplate;
using Hub.Common;
using Hub.Common.MessageData;

namespace App.Core.HubCommunication.Consent;

public class GetConsentAction : IHubAction
{
    private readonly IConsentManager _consentManager;

    public GetConsentAction(IConsentManager consentManager)
    {
        _consentManager = consentManager;
    }

    public async Task Execute(HubActionChannel channel)
    {
        ConsentData consentData = _consentManager.GetConsent();
        await channel.Send(HubMessageNames.App2Ui.ConsentData, consentData);
    }
}
