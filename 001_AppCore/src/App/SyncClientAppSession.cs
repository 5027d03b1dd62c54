using App.Core.CameraUpload;
using App.Core.CrossAppIPC;
using App.Core.HubCommunication.LifetimeManagement;
using App.Core.Migrations;
using App.Core.Services;
using App.Core.WebDav.StateMachine;
using Common.Logging;
using Common.Services;
using Common.Services.SettingsService;
using Core.HTTP;

namespace App.Core.App;

/// <summary>
/// Brings the app up in order: endpoints and HTTP settings first, the app-data folders (a first
/// start has none), then migrations before the settings they may change are loaded, then the host
/// other instances call, and last the hub and UI. The session itself initializes once the UI
/// connects (ConnectCommunicationWindow).
/// </summary>
public class SyncClientAppSession : ISyncClientAppSession
{
    private readonly IApiConfigurationProvider _apiConfigurationProvider;
    private readonly IAppInfrastructureService _appInfrastructureService;
    private readonly ICameraUploadStateHolder _cameraUploadStateHolder;
    private readonly ICrossAppCommunicationServer _crossAppCommunicationServer;
    private readonly IHttpConfigurator _httpConfigurator;
    private readonly ILogger _logger;
    private readonly IMigrationExecutor _migrationExecutor;
    private readonly ISettingsService _settingsService;
    private readonly IUxConnectionsCoordinator _uxConnectionsCoordinator;
    private readonly IWebDavStateContext _webDavStateContext;

    public SyncClientAppSession(IApiConfigurationProvider apiConfigurationProvider, IHttpConfigurator httpConfigurator,
        IMigrationExecutor migrationExecutor, ISettingsService settingsService, ICameraUploadStateHolder cameraUploadStateHolder,
        ICrossAppCommunicationServer crossAppCommunicationServer, IUxConnectionsCoordinator uxConnectionsCoordinator, ILogger logger,
        IWebDavStateContext webDavStateContext, IAppInfrastructureService appInfrastructureService)
    {
        _appInfrastructureService = appInfrastructureService;
        _apiConfigurationProvider = apiConfigurationProvider;
        _httpConfigurator = httpConfigurator;
        _migrationExecutor = migrationExecutor;
        _settingsService = settingsService;
        _cameraUploadStateHolder = cameraUploadStateHolder;
        _crossAppCommunicationServer = crossAppCommunicationServer;
        _uxConnectionsCoordinator = uxConnectionsCoordinator;
        _logger = logger;
        _webDavStateContext = webDavStateContext;
    }

    public void Start(string[] args)
    {
        _logger.Info($"Start app session, arguments: {string.Join(" ", args)}");
        _apiConfigurationProvider.Initialize();
        _httpConfigurator.Configure();
        _appInfrastructureService.EnsureCommonAppDataFolders();
        _migrationExecutor.Execute();
        _settingsService.Load();
        // An autoplay start ("/autoplay <drive>") is taken up once the session has initialized.
        _cameraUploadStateHolder.ApplicationArgs = args;
        // The network-drive state machine starts in FeatureNotAvailable; sign-in enables it.
        _webDavStateContext.Initialize();
        _crossAppCommunicationServer.CreateCrossAppHost();
        // Not awaited: it runs on while the message loop runs, and ends the app itself on failure.
        _ = _uxConnectionsCoordinator.StartUpAsync();
    }

    public void Stop()
    {
        _logger.Info("Stop app session");
        _uxConnectionsCoordinator.DeRegisterUiExitedEvent();
        _crossAppCommunicationServer.CloseCrossAppHost();
        _crossAppCommunicationServer.Dispose();
    }
}
