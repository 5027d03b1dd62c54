/*
 * Declares running an updater self-update and returning its resulting status code.
 */
using Updater.Common.Services;

namespace Updater.Core.MaintenanceService.Services
{
  public interface ISelfUpdateController
  {
    UpdaterStatusCode ExecuteSelfUpdate();
  }
}
