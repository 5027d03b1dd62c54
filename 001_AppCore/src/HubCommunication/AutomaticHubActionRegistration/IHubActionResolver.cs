/*
 * Declares one parameterless query that returns a sequence of IHubAction objects, the type whose
 * Execute takes a HubActionChannel.
 */
using App.Core.HubCommunication.SignalRBoilerplate;

namespace App.Core.HubCommunication.AutomaticHubActionRegistration
{
    public interface IHubActionResolver
    {
        IEnumerable<IHubAction> GetAllTypedHubActionNews();
    }
}
