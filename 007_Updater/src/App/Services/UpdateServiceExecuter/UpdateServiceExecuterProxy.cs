/*
 * Forwards update requests to the maintenance service over a pipe channel that IPipeFactory
 * creates anew for each call. Run and RunSelfUpdate send empty strings in place of their
 * arguments. The maintenance service self-update tolerates a failing pipe call and always hands
 * control to the life cycle controller afterwards.
 */
using System;
using System.ServiceModel;

using Updater.Common;
using Updater.App.Services;
using Updater.App.Factories;
using Updater.Common.Logging;
using Updater.Common.Services;

namespace Updater.App.Services.UpdateServiceExecuter
{
    public class UpdateServiceExecuterProxy : IUpdateServiceExecuter
    {
        private readonly ILifeCycleController _lifeCycleController;
        private readonly ILogger _logger;
        private readonly IPipeFactory _pipeFactory;

        public UpdateServiceExecuterProxy(
            ILifeCycleController lifeCycleController,
            ILogger logger,
            IPipeFactory pipeFactory)
        {
            _lifeCycleController = lifeCycleController;
            _logger = logger;
            _pipeFactory = pipeFactory;
        }

        public void Run(string setupPath)
        {
            IUpdateServiceExecuter channel = _pipeFactory.GetChannel();

            channel.Run(string.Empty);
        }

        public void RunSelfUpdate(string updaterPath, string newUpdaterPath)
        {
            IUpdateServiceExecuter channel = _pipeFactory.GetChannel();

            channel.RunSelfUpdate(string.Empty, string.Empty);
        }

        public void RunMaintenanceServiceSelfUpdate(string maintenanceServiceFile)
        {
            // Obtained outside the try, so a failure to create the channel propagates and skips
            // the wait below.
            IUpdateServiceExecuter channel = _pipeFactory.GetChannel();

            try
            {
                _logger.Info("UpdateServiceExecuterProxy - RunMaintenanceServiceSelfUpdate: call RunMaintenanceServiceSelfUpdate through pipe");
                channel.RunMaintenanceServiceSelfUpdate(string.Empty);
            }
            catch (Exception exception)
            {
                // Any exception from the pipe call is logged as a warning and is not passed on to
                // the caller.
                _logger.Warn("UpdateServiceExecuterProxy - RunMaintenanceServiceSelfUpdate: exception during MaintenanceService call, should be due to service shutdown -> continue with updater", exception);
            }
            finally
            {
                _logger.Info("UpdateServiceExecuterProxy - RunMaintenanceServiceSelfUpdate: call WaitForMaintenanceServiceAndContinueUpdate");
                // In finally, so the wait runs whether the pipe call returned or threw.
                _lifeCycleController.WaitForMaintenanceServiceAndContinueUpdate();
            }
        }
    }
}
