/*
 * Wraps a WCF ServiceHost: endpoints are added first, then Open starts listening and Close stops
 * it.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Channels;

namespace Updater.Core.MaintenanceService.Adapter
{
  public class ServiceHostAdapter : IServiceHost
  {
    private readonly ServiceHost _serviceHost;

    public ServiceHostAdapter(ServiceHost serviceHost)
    {
      _serviceHost = serviceHost;
    }

    /// <summary>
    /// Endpoints must be added before Open, and a relative address is combined with the host's base
    /// address.
    /// </summary>
    public void AddServiceEndpoint(Type implementedContract, Binding binding, string address) => _serviceHost.AddServiceEndpoint(implementedContract, binding, address);
    public void Open() => _serviceHost.Open();
    public void Close() => _serviceHost.Close();
  }
}
