/*
 * Brings up the UI and keeps it alive. Startup kills any UI processes still running, takes a free
 * port from the configured hub range and starts the hub server on it. It then subscribes to the
 * lifetime watcher's death event and launches the UI on the same port. If any startup step throws,
 * the error is logged and the application exits. Each death the watcher reports kills the UI
 * processes and launches the UI again on the stored port.
 */
using Common.Lifecycle;
using Common.Logging;
using App.Core.HubCommunication.Interfaces;
using App.Core.HubCommunication.LifetimeManagement.ProcessManagement;
using App.Core.ProcessManagement;
using Windows.Common.Adapter;

namespace App.Core.HubCommunication.LifetimeManagement
{
    public class UxConnectionsCoordinator : IUxConnectionsCoordinator
    {
        private readonly IUxProcessFactory _uxProcessFactory;
        private readonly IPortScanner _portScanner;
        private readonly IPortConfig _portConfig;
        private readonly IApplication _application;
        private readonly ILogger _logger;
        private readonly IUiProcessKiller _uiProcessKiller;
        private readonly IUxLifetimeWatcher _uxLifetimeWatcher;
        private readonly IHub _hub;

        /// <summary>
        /// StartUpAsync sets this port and RestartUi reuses it. It stays 0 until StartUpAsync has
        /// assigned it.
        /// </summary>
        private int _usedUiPort;

        public UxConnectionsCoordinator(IUxProcessFactory uxProcessFactory, IPortScanner portScanner,
            IPortConfig portConfig, IApplication application, ILogger logger, IUiProcessKiller uiProcessKiller,
            IUxLifetimeWatcher uxLifetimeWatcher,
            IHub hub)
        {
            _uxProcessFactory = uxProcessFactory;
            _portScanner = portScanner;
            _portConfig = portConfig;
            _application = application;
            _logger = logger;
            _uiProcessKiller = uiProcessKiller;
            _uxLifetimeWatcher = uxLifetimeWatcher;
            _hub = hub;
        }

        public async Task StartUpAsync()
        {
            try
            {
                _logger.Info("StartUp UI!");
                _uiProcessKiller.KillAllUIs();
                _logger.Info("Killed Processes");

                // The hub server and the UI share this one port.
                _usedUiPort = _portScanner.GetFreePort(_portConfig.MinHubPort, _portConfig.MaxHubPort);

                _logger.Info($"Starting hub and UI on Port: {_usedUiPort}");
                _hub.StartupServer(_usedUiPort);            

                _logger.Info($"Started Hub. Port: {_usedUiPort}");
                // Each call adds another handler. Calling StartUpAsync twice would make one UI
                // death trigger two restarts.
                RegisterUxDiedEvent();
                await _uxProcessFactory.StartModernUi(_usedUiPort);
            }
            catch (Exception exception)
            {
                _logger.Error("Could not establish hub connection from app, close app", exception);
                _application.Exit();
            }
        }

        private void RegisterUxDiedEvent()
        {
            _uxLifetimeWatcher.OnUxDied += UxDied;
        }

        /// <summary>
        /// An event handler must return void, so the awaited restart runs as async void. Its
        /// exceptions never reach the watcher.
        /// </summary>
        private async void UxDied(object? sender, EventArgs e)
        {
            await RestartUi();
        }

        /// <summary>
        /// Only the UI process is replaced. The hub keeps running on _usedUiPort.
        /// </summary>
        public async Task RestartUi()
        {
            _logger.Warn("Restart UI needed");
            _uiProcessKiller.KillAllUIs();

            await _uxProcessFactory.StartModernUi(_usedUiPort);
        }

        /// <summary>
        /// Removes the handler that RegisterUxDiedEvent added, so a UI death no longer triggers a
        /// restart.
        /// </summary>
        public void DeRegisterUiExitedEvent()
        {
            _uxLifetimeWatcher.OnUxDied -= UxDied;
        }        
    }
}
