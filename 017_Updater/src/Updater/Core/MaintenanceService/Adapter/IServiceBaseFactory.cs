/*
 * Declares running one or several Windows services passed as ServiceBase instances.
 */
using System.ServiceProcess;

namespace Updater.Core.MaintenanceService.Adapter
{
  public interface IServiceBaseFactory
  {
    void Run(ServiceBase service);
    void Run(ServiceBase[] services);
  }
}
