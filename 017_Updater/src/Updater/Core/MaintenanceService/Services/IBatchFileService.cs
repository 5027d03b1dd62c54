/*
 * Declares creating and running a batch file for a maintenance service file name.
 */
namespace Updater.Core.MaintenanceService.Services
{
  public interface IBatchFileService
  {
    void CreateAndExecuteBatchFile(string maintenanceServiceFileName);
  }
}
