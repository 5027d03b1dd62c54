/*
 * Starts the updater's own update by asking the Windows service to run it. The service call is
 * expected to end this process rather than return, so a return is treated as an exception.
 */
using System;
using Updater.Common.Logging;
using Updater.Common.Services;

namespace Updater.App.Services
{
    public class SelfUpdater : ISelfUpdater
    {
        private readonly ILogger _logger;
        private readonly IUpdateServiceExecuter _updateServiceExecuter;

        public SelfUpdater(ILogger logger, IUpdateServiceExecuter updateServiceExecuter)
        {
            _logger = logger;
            _updateServiceExecuter = updateServiceExecuter;
        }

        public void Execute()
        {
            _logger.Info("SelfUpdater-Execute: Calling Windows service RunSelfUpdate");
            // Both arguments are passed as empty strings.
            _updateServiceExecuter.RunSelfUpdate("", "");
            // Reaching this line means the service call came back; the thrown exception stops the
            // update flow from continuing as if nothing had happened.
            throw new Exception("RunSelfUpdate should never return");
        }
    }
}
