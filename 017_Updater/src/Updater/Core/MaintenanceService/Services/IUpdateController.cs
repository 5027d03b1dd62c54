/*
 * Declares running an update and returning the resulting updater status code.
 */
using Updater.Common.Services;

namespace Updater.Core.MaintenanceService.Services
{
  public interface IUpdateController
  {
    UpdaterStatusCode ExecuteUpdate();
  }
}
