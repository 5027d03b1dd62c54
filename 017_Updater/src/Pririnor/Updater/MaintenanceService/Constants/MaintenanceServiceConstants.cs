/*
 * Gives the service name that the self-update batch file uses to stop and restart the service.
 */
namespace Pririnor.Updater.MaintenanceService.Constants
{
    public class MaintenanceServiceConstants : global::Updater.Core.MaintenanceService.Constants.IMaintenanceServiceConstants
    {
        public string ServiceName => "PRIRINOR FenbeNix MaintenanceService";
    }
}
