/*
 * WCF operations behind the named pipe. Each call builds a new container, resolves the matching
 * controller and reports the result to the client through its callback channel. Exceptions are
 * logged and reported as SetupError.
 */
using System;
using System.ServiceModel;
using Pririnor.Updater.MaintenanceService.Infrastructure;
using Updater.Common.Logging;
using Updater.Common.Services;
using Updater.Core.MaintenanceService.Services;
using Autofac;

namespace Pririnor.Updater.MaintenanceService.Services
{
    /// <summary>
    /// Reentrant concurrency lets an operation call back to the client while it is still running,
    /// without deadlocking on the service's own lock.
    /// </summary>
    [ServiceBehavior(ConcurrencyMode = ConcurrencyMode.Reentrant)]
    public class PririnorUpdateServiceExecuter : IUpdateServiceExecuter
    {
        private IUpdaterCallback _callback;
        private IContainer _container;
        private ILogger _logger;

        /// <summary>
        /// Must run inside a service operation, because OperationContext.Current is set only there;
        /// each call replaces the container, the logger and the callback.
        /// </summary>
        private void Initialize()
        {
            _container = IoCConfig.BuildContainer();
            _logger = _container.Resolve<ILogger>();
            _callback = OperationContext.Current.GetCallbackChannel<IUpdaterCallback>();
        }

        public void Run(string setupPath)
        {
            try
            {
                Initialize();
                var updateController = _container.Resolve<IUpdateController>();
                // The status code from the update goes through the app-update callback; any
                // exception from resolving or running the update goes to the catch.
                _callback.AppUpdateCallback(updateController.ExecuteUpdate());
            }
            catch (Exception ex)
            {
                _logger.Error(ex.Message);
                _callback.AppUpdateCallback(UpdaterStatusCode.SetupError);
            }
        }

        public void RunSelfUpdate(string updaterPath, string newUpdaterPath)
        {
            try
            {
                Initialize();
                var selfUpdateController = _container.Resolve<ISelfUpdateController>();
                _callback.UpdaterUpdateCallback(selfUpdateController.ExecuteSelfUpdate());
            }
            catch (Exception ex)
            {
                _logger.Error(ex.Message);
                _callback.UpdaterUpdateCallback(UpdaterStatusCode.SetupError);
            }
        }

        public void RunMaintenanceServiceSelfUpdate(string maintenanceServiceFile)
        {
            try
            {
                Initialize();
                var selfUpdateController = _container.Resolve<IMaintenanceServiceSelfUpdateController>();
                // This controller reports through the callback itself, so nothing is sent from
                // here when it succeeds.
                selfUpdateController.ExecuteMaintenanceServiceSelfUpdate(_callback);
            }
            catch (Exception ex)
            {
                _logger.Error(ex.Message);
                _callback.UpdaterUpdateCallback(UpdaterStatusCode.SetupError);
            }
        }
    }
}
