using App.Core.HubCommunication.LifetimeManagement;
using App.Core.HubCommunication.SignalRBoilerplate;
using App.Core.Services;
using Common.Logging;
using Hub.Common;
using System.Threading.Tasks;

namespace App.Core.HubCommunication
{
    /// <summary>
    /// The ConnectCommunicationWindow is an action called when the UI is connecting. We react to this and initialize our session
    ///  so the UI can get what it needs from us.
    /// </summary>
    public class ConnectCommunicationWindow : IHubAction
    {
        private readonly ILogger _logger;
        private readonly ISession _session;
        private readonly IUpdaterHandler _updaterHandler;
        private readonly IUxLifetimeWatcher _uxLifetimeWatcher;

        public ConnectCommunicationWindow(ISession session, ILogger logger, IUpdaterHandler updaterHandler, IUxLifetimeWatcher uxLifetimeWatcher)
        {
            _session = session;
            _logger = logger;
            _updaterHandler = updaterHandler;
            _uxLifetimeWatcher = uxLifetimeWatcher;
        }

        /// <summary>
        /// Runs whenever the interface connects. The updater and session are initialized only on
        /// the first start, while the watcher is started on every connection.
        /// </summary>
        public async Task Execute(HubActionChannel channel)
        {
            _logger.Info("UI connection established, initializing session");

            if (!_session.IsInitialStartDone)
            {
                _updaterHandler.InitializeUpdater();
                await _session.Initialize();
            }

            // Start the watching process only when the UI responsible to kill us when we are idle for some time is open.
            _uxLifetimeWatcher.BeginWatching(30000);
        }
    }
}
