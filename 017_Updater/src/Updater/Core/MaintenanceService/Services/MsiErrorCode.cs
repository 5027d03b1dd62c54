/*
 * Names two MSI exit codes: 0 for success and 3010 for success that requires a reboot.
 */
namespace Updater.Core.MaintenanceService.Services
{
  public enum MsiErrorCode
  {
    Success = 0,
    SuccessRebootRequired = 3010
  }
}
