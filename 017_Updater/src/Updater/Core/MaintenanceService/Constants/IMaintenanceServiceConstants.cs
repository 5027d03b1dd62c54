/*
 * Declares exposing the maintenance service's name as a read-only string.
 */
namespace Updater.Core.MaintenanceService.Constants
{
  public interface IMaintenanceServiceConstants
  {
    string ServiceName { get; }
  }
}
