/*
 * Wraps a new ServiceController for the named Windows service in a ServiceControllerAdapter on
 * each call.
 */
using Updater.App.Adapter;
using System.ServiceProcess;

namespace Updater.App.Factories
{
    public class ServiceControllerFactory : IServiceControllerFactory
    {
        public IServiceController New(string serviceName)
        {
            return new ServiceControllerAdapter(new ServiceController(serviceName));
        }
    }
}
