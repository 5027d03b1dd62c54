/*
 * Declares a service host that adds endpoints by contract, binding and address, then opens and
 * closes.
 */
using System;
using System.ServiceModel.Channels;

namespace Updater.Core.MaintenanceService.Adapter
{
  public interface IServiceHost
  {
    void AddServiceEndpoint(Type implementedContract, Binding binding, string address);
    void Open();
    void Close();
  }
}
