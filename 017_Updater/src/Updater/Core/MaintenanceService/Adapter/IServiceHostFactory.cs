/*
 * Declares creating a service host for a service type and its base addresses.
 */
using System;

namespace Updater.Core.MaintenanceService.Adapter
{
  public interface IServiceHostFactory
  {
    IServiceHost New(Type serviceType, params Uri[] baseAddresses);
  }
}
