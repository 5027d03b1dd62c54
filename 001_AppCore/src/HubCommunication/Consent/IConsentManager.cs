/*
 * Stores and returns ConsentData through a setter method and a getter method.
 */
using Hub.Common.MessageData;

namespace App.Core.HubCommunication.Consent
{
    public interface IConsentManager
    {
        void SetConsent(ConsentData consentData);

        ConsentData GetConsent();
    }
}
