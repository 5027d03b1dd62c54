using App.Core.Adapter.SetCurrentProcessExplicitAppUserModelID;
using App.Core.CameraUpload;
using App.Core.CrossAppIPC;
using App.Core.Services;
using Common.Adapter;
using Common.Logging;
using Common.Services.AppService;
using Windows.Common;
using Windows.Common.Adapter;
using Windows.Common.Adapter.ThreadExceptionMessageBox;

namespace App.Core.App;

/// <summary>
/// The app's start. A second instance hands its start over to the running one and ends; the first
/// brings its session up, runs the message loop until the app is closed, then takes the session
/// down and gives up the single-instance mutex.
/// </summary>
public class SyncClientApp : ISyncClientApp
{
    private const string HideExplorerArgument = "/hideexp";

    private readonly IAppHelperService _appHelperService;
    private readonly IApplication _application;
    private readonly IApplicationContext _applicationContext;
    private readonly IAppService _appService;
    private readonly ISetCurrentProcessExplicitAppUserModelID _appUserModelId;
    private readonly ICameraUploadPreflightChecker _cameraUploadPreflightChecker;
    private readonly ISyncClientAppConfig _config;
    private readonly ICrossAppCommunicationClient _crossAppCommunicationClient;
    private readonly Lazy<ISyncClientAppEventListener> _eventListener;
    private readonly ILogger _logger;
    private readonly IMessageBox _messageBox;
    private readonly ISyncClientAppMutex _mutex;
    private readonly Lazy<ISyncClientAppSession> _session;
    private readonly IThreadExceptionMessageBox _threadExceptionMessageBox;
    private readonly IUiContext _uiContext;
    private readonly ISynchronizationContextFactory _synchronizationContextFactory;

    // The session and its listener are built only in the first instance: a second one hands over
    // without creating anything that touches the shared state.
    public SyncClientApp(ISyncClientAppMutex mutex, Lazy<ISyncClientAppSession> session, Lazy<ISyncClientAppEventListener> eventListener,
        IAppHelperService appHelperService, ICrossAppCommunicationClient crossAppCommunicationClient,
        ICameraUploadPreflightChecker cameraUploadPreflightChecker, ISetCurrentProcessExplicitAppUserModelID appUserModelId,
        IAppService appService, IApplication application, IApplicationContext applicationContext, IMessageBox messageBox,
        IThreadExceptionMessageBox threadExceptionMessageBox, ISyncClientAppConfig config, ILogger logger,
        IUiContext uiContext, ISynchronizationContextFactory synchronizationContextFactory)
    {
        _mutex = mutex;
        _session = session;
        _eventListener = eventListener;
        _appHelperService = appHelperService;
        _crossAppCommunicationClient = crossAppCommunicationClient;
        _cameraUploadPreflightChecker = cameraUploadPreflightChecker;
        _appUserModelId = appUserModelId;
        _appService = appService;
        _application = application;
        _applicationContext = applicationContext;
        _messageBox = messageBox;
        _threadExceptionMessageBox = threadExceptionMessageBox;
        _config = config;
        _logger = logger;
        _uiContext = uiContext;
        _synchronizationContextFactory = synchronizationContextFactory;
    }

    public void Run(string[] args)
    {
        _logger.Initialize();
        if (_mutex.IsAlreadyRunning())
        {
            _logger.Info("The app is already running. Handing the start over to it.");
            HandOverToRunningInstance(args);
            return;
        }

        AppDomain.CurrentDomain.UnhandledException += OnUnhandledException;
        _application.ThreadException += OnThreadException;
        try
        {
            _appUserModelId.SetCurrentProcessExplicitAppUserModelID(_appService.AppUserModelId);
            // The message loop's context: work the session hands to the UI thread is posted there.
            _uiContext.Context = _synchronizationContextFactory.Current;
            _eventListener.Value.SubscribeToEvents();
            _session.Value.Start(args);
            _application.Run(_applicationContext);
            _logger.Info("Message loop ended");
        }
        finally
        {
            _session.Value.Stop();
            _eventListener.Value.UnsubscribeFromEvents();
            _application.ThreadException -= OnThreadException;
            _mutex.Release();
        }
    }

    /// <summary>
    /// An autoplay start goes on as a camera upload in the running instance; any other start
    /// brings its UI up and, unless started with /hideexp, opens the sync folder.
    /// </summary>
    private void HandOverToRunningInstance(string[] args)
    {
        _crossAppCommunicationClient.PrepareChannel();
        _crossAppCommunicationClient.TryEnsureUiIsRunning();
        _crossAppCommunicationClient.TryLogin();
        if (_cameraUploadPreflightChecker.IsAutoplayRequested(args))
        {
            _crossAppCommunicationClient.TryStartCameraUpload(args);
        }
        else if (!args.Contains(HideExplorerArgument))
        {
            _crossAppCommunicationClient.TryOpenLocalDir();
        }
    }

    /// <summary>
    /// Work on the message loop that threw: the user chooses between going on and quitting.
    /// </summary>
    private void OnThreadException(object sender, ThreadExceptionEventArgs e)
    {
        _logger.Error("Unhandled exception on the message loop", e.Exception);
        if (_threadExceptionMessageBox.Show(e.Exception) == DialogResult.Abort)
        {
            _appHelperService.CloseApp();
        }
    }

    /// <summary>
    /// The process ends after this; the user is told so.
    /// </summary>
    private void OnUnhandledException(object sender, UnhandledExceptionEventArgs e)
    {
        _logger.Fatal("Unhandled exception, the app ends", e.ExceptionObject as Exception);
        _messageBox.Show(_config.AppFatalErrorText, _config.AppFatalErrorCaption, MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
    }
}
