/*
 * Declares running setup from a path and returning an updater status code.
 */
using Updater.Common.Services;

namespace Updater.Core.MaintenanceService.Services
{
  public interface ISetupExecuter
  {
    UpdaterStatusCode ExecuteSetup(string setupPath);
  }
}
