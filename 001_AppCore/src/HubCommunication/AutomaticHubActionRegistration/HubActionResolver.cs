/*
 * Returns every IHubAction registered in the shared static IoC container, resolved through
 * Autofac's IEnumerable relationship so that each registered implementation appears once in the
 * result.
 */
using System.Collections.Generic;
using App.Core.HubCommunication.SignalRBoilerplate;
using Autofac;
using Common.IoC;

namespace App.Core.HubCommunication.AutomaticHubActionRegistration
{
    public class HubActionResolver : IHubActionResolver
    {
        public IEnumerable<IHubAction> GetAllTypedHubActionNews()
        {
            var container = IoCContainer.Container;
            return container.Resolve<IEnumerable<IHubAction>>();
        }
    }
}
