/*
 * Declares the maintenance service controller's single parameterless Run operation.
 */
namespace Updater.Core.MaintenanceService.Services
{
  public interface IMaintenanceServiceController
  {
    void Run();
  }
}
