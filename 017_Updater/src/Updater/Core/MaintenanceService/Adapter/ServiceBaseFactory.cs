/*
 * Hands services to ServiceBase.Run, which blocks while they run under the Windows service control
 * manager.
 */
using System.ServiceProcess;

namespace Updater.Core.MaintenanceService.Adapter
{
  public class ServiceBaseFactory : IServiceBaseFactory
  {
    public void Run(ServiceBase service) => ServiceBase.Run(service);
    public void Run(ServiceBase[] services) => ServiceBase.Run(services);
  }
}
