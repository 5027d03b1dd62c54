/*
 * Creates a WCF host for the service type at the given base addresses and wraps it as
 * IServiceHost.
 */
using System;
using System.ServiceModel;

namespace Updater.Core.MaintenanceService.Adapter
{
  public class ServiceHostFactory : IServiceHostFactory
  {
    public IServiceHost New(Type serviceType, params Uri[] baseAddresses) => new ServiceHostAdapter(new ServiceHost(serviceType, baseAddresses));
  }
}
