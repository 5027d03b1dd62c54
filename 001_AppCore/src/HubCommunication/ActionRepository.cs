/*
 * Looks up one hub action instance among those the resolver supplies; FindAction compares the
 * exact runtime type, so a subclass of TActionType does not match, and First throws when nothing
 * matches.
 */
using App.Core.HubCommunication.AutomaticHubActionRegistration;
using App.Core.HubCommunication.SignalRBoilerplate;
using Common.Extensions;
using System.Linq;

namespace App.Core.HubCommunication
{
    public class ActionRepository(IHubActionResolver actionResolver) : IActionRepository
    {
        private readonly IHubActionResolver _actionResolver = actionResolver;

        public IHubAction FindAction<TActionType>() where TActionType : IHubAction
        {
            return _actionResolver
                .GetAllTypedHubActionNews()
                .First(a => a.GetType() == typeof(TActionType));
        }
    }
}
