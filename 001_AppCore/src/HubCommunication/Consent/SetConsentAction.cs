/*
 * Stores the consent sent by the UI. If the session is still initializing, it then resumes
 * initialization after the welcome step. Consent is saved before the continuation so that the
 * resumed initialization sees it, and no reply is sent to the UI.
 */
using App.Core.HubCommunication.SignalRBoilerplate;
using App.Core.Services;
using Hub.Common.MessageData;

namespace App.Core.HubCommunication.Consent;

public class SetConsentAction : IHubAction
{
    private readonly IConsentManager _consentManager;
    private readonly ISession _session;

    public SetConsentAction(IConsentManager consentManager, ISession session)
    {
        _session = session;
        _consentManager = consentManager;
    }

    public async Task Execute(HubActionChannel channel)
    {
        ConsentData consentData = channel.GetMessageData<ConsentData>();
        _consentManager.SetConsent(consentData);
        if (_session.IsInitializing)
        {
            await _session.ContinueInitializationAfterWelcome();
        }
    }
}
