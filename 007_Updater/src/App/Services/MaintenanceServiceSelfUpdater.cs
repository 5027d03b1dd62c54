/*
 * Asks the Windows service, through IUpdateServiceExecuter, to update itself, and treats a return
 * from that call as an error.
 */
using System;
using Updater.Common.Logging;
using Updater.Common.Services;

namespace Updater.App.Services
{
    public class MaintenanceServiceSelfUpdater : IMaintenanceServiceSelfUpdater
    {
        private readonly ILogger _logger;
        private readonly IUpdateServiceExecuter _updateServiceExecuter;

        public MaintenanceServiceSelfUpdater(ILogger logger, IUpdateServiceExecuter updateServiceExecuter)
        {
            _logger = logger;
            _updateServiceExecuter = updateServiceExecuter;
        }

        public void Execute()
        {
            _logger.Info("MaintenanceServiceSelfUpdater-Execute: Calling Windows service RunSelfUpdate");
            _updateServiceExecuter.RunMaintenanceServiceSelfUpdate(string.Empty);

            // Reached only if the call returns normally. The generic Exception turns that case
            // into a failure for the caller.
            throw new Exception("RunMaintenanceServiceSelfUpdate should never return");
        }
    }
}
