/*
 * Contract for getting a service of a given type from a web host.
 */
using Microsoft.AspNetCore.Hosting;

namespace Hub
{
    public interface INetCoreServiceLocator
    {
        TService LocateService<TService>(IWebHost host);
    }
}
