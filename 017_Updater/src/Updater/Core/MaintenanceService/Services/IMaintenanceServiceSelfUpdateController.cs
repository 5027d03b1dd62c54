/*
 * Declares running a maintenance service self-update that reports back through an updater
 * callback.
 */
using Updater.Common.Services;

namespace Updater.Core.MaintenanceService.Services
{
  public interface IMaintenanceServiceSelfUpdateController
  {
    void ExecuteMaintenanceServiceSelfUpdate(IUpdaterCallback callback);
  }
}
