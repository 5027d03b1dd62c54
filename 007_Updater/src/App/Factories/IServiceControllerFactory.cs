/*
 * Creates an IServiceController adapter for the service named by the given string.
 */
using Updater.App.Adapter;

namespace Updater.App.Factories
{
    public interface IServiceControllerFactory
    {
        IServiceController New(string serviceName);
    }
}
