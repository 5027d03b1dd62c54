/*
 * Starts the sync process. Unless another instance already holds the program mutex, Run brings up
 * the API and HTTP configuration, the current user, logging, settings, user keys and access token.
 * It then starts the two communication channels with the app, the event and state machine wiring
 * and the sync data stores, and finally hands over to the alive keeper. The process exits with
 * code 0 when the main process whose id it was given exits. Each step is a call into an injected
 * service, so Run's ordering is the only coupling shown here.
 */
using System;
using Autofac;
using Autofac.Core;
using AutoMapper;
using Common.Adapter;
using Common.DB;
using Common.Lifecycle;
using Common.Logging;
using Common.Services;
using Common.Services.AppService;
using Common.Services.SettingsService;
using Common.UserManagement;
using Core;
using Core.API;
using Core.Crypt;
using Core.DB;
using Core.HTTP;
using Core.Logging;
using Core.Models;
using Core.Services;
using Core.Sync;
using Core.Utils;
using Sync.IPC;
using Sync.Persistence;
using Sync.Persistence.SDSManagement;
using Sync.Services;
using Sync.SyncEngine;
using Sync.SyncLifetime;
using Sync.Synchronization;
using Sync.Synchronization.SyncEngine;

namespace Sync.Infrastructure
{
    public class SyncProgram
    {
        private readonly IAliveKeeper _aliveKeeper;
        private readonly IApiConfigurationProvider _apiConfigurationProvider;
        private readonly IAppToSyncCommunicationHost _appToSyncCommunicationHost;
        private readonly ICurrentUserUpdater _currentUserUpdater;
        private readonly Common.Adapter.IEnvironment _environment;
        private readonly IHttpConfigurator _httpConfigurator;
        private readonly ILogger _logger;
        private readonly IOAuthAccessTokenUpdater _oAuthAccessTokenUpdater;
        private readonly IPortConfig _portConfig;
        private readonly IPortScanner _portScanner;
        private readonly IProcessFactory _processFactory;
        private readonly ISettingsService _settingsService;
        private readonly ISyncDataStoreCreator _syncDataStoreCreator;
        private readonly ISyncEventManager _syncEventManager;
        private readonly ISyncLifetimeWatcher _syncLifetimeWatcher;
        private readonly ISyncProgramMutex _syncProgramMutex;
        private readonly ISyncStateMachine _syncStateMachine;
        private readonly ISyncStateMachineEventManager _syncStateMachineEventManager;
        private readonly ISyncToAppCommunicationClient _syncToAppCommunicationClient;
        private readonly IUserKeyManager _userKeyManager;

        public SyncProgram(ICurrentUserUpdater currentUserUpdater, ISyncStateMachine syncStateMachine,
            ISyncStateMachineEventManager syncStateMachineEventManager, ILogger logger,
            ISyncToAppCommunicationClient syncToAppCommunicationClient, ISyncEventManager syncEventManager,
            ISyncProgramMutex syncProgramMutex, IUserKeyManager userKeyManager, IProcessFactory processFactory,
            Common.Adapter.IEnvironment environment, IAliveKeeper aliveKeeper,
            IOAuthAccessTokenUpdater oAuthAccessTokenUpdater,
            ISettingsService settingsService, IHttpConfigurator httpConfigurator,
            ISyncLifetimeWatcher syncLifetimeWatcher,
            IAppToSyncCommunicationHost appToSyncCommunicationHost, IPortScanner portScanner, IPortConfig portConfig, ISyncDataStoreCreator syncDataStoreCreator, IApiConfigurationProvider apiConfigurationProvider)
        {
            _currentUserUpdater = currentUserUpdater;
            _syncStateMachine = syncStateMachine;
            _syncStateMachineEventManager = syncStateMachineEventManager;
            _logger = logger;
            _syncToAppCommunicationClient = syncToAppCommunicationClient;
            _syncEventManager = syncEventManager;
            _syncProgramMutex = syncProgramMutex;
            _userKeyManager = userKeyManager;
            _processFactory = processFactory;
            _environment = environment;
            _aliveKeeper = aliveKeeper;
            _oAuthAccessTokenUpdater = oAuthAccessTokenUpdater;
            _settingsService = settingsService;
            _httpConfigurator = httpConfigurator;
            _syncLifetimeWatcher = syncLifetimeWatcher;
            _appToSyncCommunicationHost = appToSyncCommunicationHost;
            _portScanner = portScanner;
            _portConfig = portConfig;
            _syncDataStoreCreator = syncDataStoreCreator;
            _apiConfigurationProvider = apiConfigurationProvider;
        }

        /// <summary>
        /// Order matters where one step reads another's result: the app-to-sync host is started
        /// before its port is read for the client, and event handlers are registered before the
        /// state machine initializes.
        /// </summary>
        public void Run(ISyncProgramArguments syncProgramArguments)
        {
            // A second instance initializes only the logger, to record why it stops, and returns
            // without touching any other service.
            if (_syncProgramMutex.IsAlreadyRunning())
            {
                _logger.Initialize();
                _logger.Info("A Sync Process is already running. Shutting down.");
                return;
            }

            _apiConfigurationProvider.Initialize();

            _httpConfigurator.Configure();

            // The main process id comes from the arguments; if that process exits,
            // MainProcessOnExited ends this one.
            RegisterExitEventOfMainProcess(syncProgramArguments.MainProcessId);

            // The current user is set up before the logger is initialized and before settings,
            // keys and the token are loaded.
            InitCurrentUser(syncProgramArguments.AccountId);

            _logger.Initialize();
            _syncLifetimeWatcher.LogProcessInitialized();

            _settingsService.Load();

            _userKeyManager.Initialize();

            _oAuthAccessTokenUpdater.UpdateAccessTokenFromDatabase();

            // The sync-to-app client uses the port passed in the arguments, while the app-to-sync
            // host gets a free port picked from the configured sync port range.
            ConnectToAppServiceHost(syncProgramArguments.CommunicationPort, GetAppToSyncPort());

            RegisterSyncEvents();

            StartStateMachine();

            // Reads the port from the host started in ConnectToAppServiceHost, so it must run
            // after that call.
            StartAppToSyncClient(_appToSyncCommunicationHost.CommunicationPort);

            // Sync data stores are created only after the state machine and events are set up.
            _syncDataStoreCreator.CreateSyncDataStores();

            _aliveKeeper.KeepAlive();
        }

        private void RegisterExitEventOfMainProcess(int mainProcessId)
        {
            var mainProcess = _processFactory.GetProcessById(mainProcessId);
            // Exit notifications are enabled before the handler is attached.
            mainProcess.EnableRaisingEvents = true;
            mainProcess.Exited += MainProcessOnExited;
        }

        private void MainProcessOnExited(object sender, EventArgs e)
        {
            _logger.Info("Main Process exited");
            _syncLifetimeWatcher.LogProcessEnded();
            // Exits the whole process with code 0 after logging that the process lifetime has
            // ended.
            _environment.Exit(0);
        }

        private void RegisterSyncEvents()
        {
            _syncEventManager.RegisterEvents();
        }

        /// <summary>
        /// syncTpAppPort starts the sync-to-app client and appToSyncPort starts the app-to-sync
        /// host, in that order.
        /// </summary>
        private void ConnectToAppServiceHost(int syncTpAppPort, int appToSyncPort)
        {
            _syncToAppCommunicationClient.Start(syncTpAppPort);
            _appToSyncCommunicationHost.Start(appToSyncPort);
        }

        private void StartStateMachine()
        {
            // Handlers are registered before Initialize, so they are already attached when the
            // state machine starts.
            _syncStateMachineEventManager.RegisterEvents();
            _syncStateMachine.Initialize();
        }

        private void StartAppToSyncClient(int port)
        {
            _syncToAppCommunicationClient.StartAppToSyncClient(port);
        }

        private void InitCurrentUser(string accountId)
        {
            // Sets the account id first, so UpdateCurrentUser runs with it in place.
            _currentUserUpdater.InitializeCurrentAccountId(accountId);
            _currentUserUpdater.UpdateCurrentUser();
        }

        private int GetAppToSyncPort()
        {
            // Asks the scanner for a free port in the range from MinSyncPort to MaxSyncPort.
            return _portScanner.GetFreePort(_portConfig.MinSyncPort, _portConfig.MaxSyncPort);
        }
    }
}
