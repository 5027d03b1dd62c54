/*
 * Starts the application update by calling the Windows service with an empty argument. The service
 * is expected to end this process, so a return from the call is turned into an exception that
 * stops the update flow.
 */
using System;
using Updater.Common.Logging;
using Updater.Common.Services;

namespace Updater.App.Services
{
    public class Updater : IUpdater
    {
        private readonly ILogger _logger;
        private readonly IUpdateServiceExecuter _updateServiceExecuter;

        public Updater(ILogger logger, IUpdateServiceExecuter updateServiceExecuter)
        {
            _logger = logger;
            _updateServiceExecuter = updateServiceExecuter;
        }

        public void Execute()
        {
            _logger.Info("Updater-Execute: Calling Windows service");
            _updateServiceExecuter.Run("");
            throw new Exception("MaintenanceService call should never return");
        }
    }
}
