/*
 * Starts the Windows service process. It first applies the bootstrap settings, then builds the
 * single service instance with the injected host controller and passes it to the service runner
 * factory.
 */
using System.ServiceProcess;
using Updater.Common.Interfaces;
using Updater.Core.MaintenanceService.Adapter;
using Updater.Core.MaintenanceService.Services;

namespace Pririnor.Updater.MaintenanceService.Services
{
    public class PririnorMaintenanceServiceController : IMaintenanceServiceController
    {
        private readonly IServiceBaseFactory _serviceBaseFactory;
        private readonly IServiceHostController _serviceHostController;
        private readonly IBootStrapper _bootStrapper;

        public PririnorMaintenanceServiceController(
            IServiceBaseFactory serviceBaseFactory,
            IServiceHostController serviceHostController,
            IBootStrapper bootStrapper)
        {
            _serviceBaseFactory = serviceBaseFactory;
            _serviceHostController = serviceHostController;
            _bootStrapper = bootStrapper;
        }
        public void Run()
        {
            // Bootstrapping comes first so that the process-wide protocol setting is in place
            // before the endpoint opens or any download starts.
            _bootStrapper.BootStrap();
            ServiceBase[] ServicesToRun = new ServiceBase[] { new PririnorUpdateService(_serviceHostController) };
            _serviceBaseFactory.Run(ServicesToRun);
        }
    }
}
