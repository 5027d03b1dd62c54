/*
 * Entry point that builds the container, resolves the service controller and hands control to it;
 * the controller then bootstraps and runs the Windows service.
 */
using Autofac;
using Pririnor.Updater.MaintenanceService.Infrastructure;
using Updater.Core.MaintenanceService.Services;

namespace Pririnor.Updater.MaintenanceService
{
    internal static class Program
    {
        private static void Main()
        {
            var container = IoCConfig.BuildContainer();
            var serviceController = container.Resolve<IMaintenanceServiceController>();
            serviceController.Run();
        }
    }
}
