/*
 * Handles each trigger the state machine delivers while a sync run is in progress and returns the
 * next SyncState. User commands stop services through the service stopper and move to a matching
 * WaitFor state, which then waits for services to stop. Start, RunAgain, doorbell messages and
 * permission changes only set the resync request and stay in Running. When the run completes, the
 * restarter uses that flag to decide whether to chain another run or leave for Idle. Failures are
 * mapped to states first by exception type, then by classifier checks.
 */
using System;
using System.Net;
using Common.Enumerations;
using Common.Exceptions;
using Common.Extensions;
using Common.Logging;
using Core.API;
using Core.DB;
using Core.MultifolderInterfaces;
using Core.Services;
using Core.Sync;
using Common.Services.AppService;
using Sync.Crypt;

namespace Sync.SyncEngine;

public class Running : BaseState
{
    private readonly IAppService _appService;
    private readonly IContainerMovedMemory _containerMovedMemory;
    private readonly IPostsyncContainerIniCleaner _containerIniCleaner;
    private readonly IInternetConnectionTester _internetConnectionTester;
    private readonly ILogger _logger;
    private readonly IResyncRequest _resyncRequest;
    private readonly IServiceStopper _serviceStopper;
    private readonly ISyncDbConnectionManager _syncDbConnectionManager;
    private readonly ISyncErrorClassification _syncErrorClassification;
    private readonly ISyncErrorController _syncErrorController;
    private readonly ISyncRestarter _syncRestarter;
    private readonly ISyncRun _syncRun;
    private readonly ISyncSessionFactory _syncSessionFactory;
    private readonly IUserDbConnectionManager _userDbConnectionManager;
    private readonly IWebExceptionAnalyzer _webExceptionAnalyzer;

    public Running(ILogger logger,
        ISyncRestarter syncRestarter,
        ISyncErrorClassification syncErrorClassification,
        ISyncSessionFactory syncSessionFactory,
        ISyncErrorController syncErrorController,
        IInternetConnectionTester internetConnectionTester,
        ISyncRun syncRun,
        IServiceStopper serviceStopper,
        IAppService appService,
        ISyncDbConnectionManager syncDbConnectionManager,
        IUserDbConnectionManager userDbConnectionManager,
        IResyncRequest resyncRequest,
        IWebExceptionAnalyzer webExceptionAnalyzer,
        IContainerMovedMemory containerMovedMemory,
        IPostsyncContainerIniCleaner containerIniCleaner)
    {
        _logger = logger;
        _syncRestarter = syncRestarter;
        _syncErrorClassification = syncErrorClassification;
        _syncSessionFactory = syncSessionFactory;
        _syncErrorController = syncErrorController;
        _internetConnectionTester = internetConnectionTester;
        _syncRun = syncRun;
        _serviceStopper = serviceStopper;
        _appService = appService;
        _syncDbConnectionManager = syncDbConnectionManager;
        _userDbConnectionManager = userDbConnectionManager;
        _resyncRequest = resyncRequest;
        _webExceptionAnalyzer = webExceptionAnalyzer;
        _containerMovedMemory = containerMovedMemory;
        _containerIniCleaner = containerIniCleaner;

        SelfState = SyncState.Running;
    }

    public override SyncState Cancel()
    {
        _serviceStopper.CancelSync();

        return Leave(SyncState.WaitForCancellation);
    }

    public override SyncState Pause()
    {
        _serviceStopper.StopSyncRunAndBackgroundServiceAndFileWatcher();

        return Leave(SyncState.WaitForPause);
    }

    /// <summary>
    /// A second start does not begin a parallel run. It marks a resync, and the flag is handed to
    /// the restarter when the current run completes.
    /// </summary>
    public override SyncState Start()
    {
        _logger.Info("Running: Sync start requested, but already running.");
        _resyncRequest.IsRequested = true;

        return Leave(SyncState.Running);
    }

    public override SyncState Suspend()
    {
        _serviceStopper.StopSyncRunAndBackgroundServiceAndFileWatcher();

        return Leave(SyncState.WaitForSuspended);
    }

    public override SyncState Disable()
    {
        _serviceStopper.StopSyncRunAndBackgroundServiceAndStorageService();

        return Leave(SyncState.WaitForDisabled);
    }

    public override SyncState RunAgain()
    {
        _logger.Info("Running: Sync requested to run again.");
        _resyncRequest.IsRequested = true;

        return Leave(SyncState.Running);
    }

    /// <summary>
    /// Only the WebSocket server is stopped here. A reconnection is attempted later, when
    /// WaitForReconnecting handles OnServicesStopped.
    /// </summary>
    public override SyncState OnWebsocketConnectionErrorOccurred()
    {
        _serviceStopper.StopWebSocketServer();

        return Leave(SyncState.WaitForReconnecting);
    }

    public override SyncState OnDoorBellMessageReceived()
    {
        _resyncRequest.IsRequested = true;
        return Leave(SyncState.Running);
    }

    public override SyncState OnSyncRunCompleted()
    {
        // The restarter sees the current session and the pending resync flag. When it asks for a
        // restart, a fresh run starts and the machine stays in Running without any cleanup.
        if (_syncRestarter.ShouldRestartSync(Machine.Session, _resyncRequest.IsRequested))
        {
            RestartSync();

            return Leave(SyncState.Running);
        }

        // UserAclChanged is cleared only after a run without fatal errors, so after a fatal run
        // the next run is still given the flag.
        if (!_syncErrorController.HasFatalErrors()) _syncRun.UserAclChanged = false;

        // Moved-container memory and ini cleanup run only when the machine leaves for Idle,
        // never between chained restarts.
        _containerMovedMemory.Clean();

        if (_containerIniCleaner.ShouldClean()) _containerIniCleaner.CleanOrFixInis();

        return Leave(SyncState.Idle);
    }

    public override SyncState OnUserPermissionsChanged()
    {
        _logger.Info("Running: Sync requested to run again due to user permission change.");
        // Setting the flag before requesting the resync means the next run passes UserAclChanged =
        // true to the sync runner.
        _syncRun.UserAclChanged = true;
        _resyncRequest.IsRequested = true;

        return Leave(SyncState.Running);
    }

    /// <summary>
    /// Exact exception types are checked first, then classifier predicates in a fixed order, and
    /// the first match wins. For example, an error the classifier reports as both a connection
    /// error and a SQLite full error is handled as a connection error.
    /// </summary>
    public override SyncState OnSyncRunFailed(Exception e)
    {
        switch (e)
        {
            // Local path and security errors leave for Idle at once. No service is stopped and
            // nothing is added to the error controller.
            case LocalPathTooLongException:
                _logger.Error("Running: LocalPathTooLong error while running sync.", e);
                return Leave(SyncState.Idle);

            case LocalSecurityException:
                _logger.Error("Running: LocalSecurity error while running sync.", e);
                return Leave(SyncState.Idle);

            // Only the background and file watcher services are stopped.
            // WaitForInsufficientStorage moves on to InsufficientStorage once services report
            // stopped.
            case InsufficientStorageException:
                _serviceStopper.StopBackgroundAndFileWatcherService();
                return Leave(SyncState.WaitForInsufficientStorage);
        }

        // A null exception matches no case above and skips these checks, so it ends in the
        // unknown-error branch below.
        if (e != null)
        {
            // Connection loss stops the background service, starts waiting for reconnection and
            // leaves for WaitForOffline, which becomes Offline once services stop.
            if (_syncErrorClassification.IsConnectionError(e))
            {
                _logger.Error("Running: Connection error while running sync.", e);
                _serviceStopper.StopBackgroundServiceAndRaiseNotInternet();
                _internetConnectionTester.BeginWaitingForReconnect();
                return Leave(SyncState.WaitForOffline);
            }

            if (_syncErrorClassification.IsApiNotAvailable(e))
            {
                _logger.Error("Running: API not available while running sync.", e);
                _serviceStopper.StopBackgroundServiceAndRaiseApiNotAvailable();

                return Leave(SyncState.WaitForApiNotAvailable);
            }

            // && binds tighter than ||, so this matches either a WebException the analyzer reports
            // as 403, or any exception classified as an authorization error.
            if (e is WebException webException && _webExceptionAnalyzer.IsForbidden403(webException) ||
                _syncErrorClassification.IsAuthorizationError(e))
            {
                _logger.Error("Running: Authorization error while running sync.", e);
                // The logout path also stops the storage service and ends in WaitForDisabled, the
                // same target that Disable uses.
                _serviceStopper.StopBackgroundServiceAndStorageServiceAndRaiseLogout(
                    "Api responded forbidden (403): RefreshToken invalidated or Alias changed");
                return Leave(SyncState.WaitForDisabled);
            }

            // Leaves through WaitForPause as Pause does, but the stopper call used here does not
            // include the sync-run stop that Pause performs.
            if (_syncErrorClassification.IsBadRequestError(e))
            {
                _logger.Error("Running: Bad Request while running sync.", e);
                _serviceStopper.StopBackgroundAndFileWatcherService();
                return Leave(SyncState.WaitForPause);
            }

            if (_syncErrorClassification.IsSQLiteFullError(e))
            {
                // Both database connections are disposed before the error is logged. The error is
                // then recorded against the local application data folder path.
                DisposeDatabaseConnections();
                _logger.Error("Running: Disk full while running sync.", e);
                _syncErrorController.AddByLocalPath(OperationExecutionError.InsufficientDiscSpace, _appService.LocalApplicationDataFolderPath);

                return Leave(SyncState.Idle);
            }
        }

        // Every exception not matched above, null included, is logged as unknown and recorded with
        // an empty local path.
        _logger.Error("Running: Unknown error while running sync.", e);
        _syncErrorController.AddByLocalPath(OperationExecutionError.Unknown, string.Empty);

        return Leave(SyncState.Idle);
    }

    private void DisposeDatabaseConnections()
    {
        _syncDbConnectionManager.Dispose();
        _userDbConnectionManager.Dispose();
    }

    /// <summary>
    /// The new session is set on the machine and errors and the resync flag are cleared before the
    /// run starts. A request that arrives during the new run therefore sets the flag again instead
    /// of being wiped.
    /// </summary>
    private void RestartSync()
    {
        Machine.Session = _syncSessionFactory.New();

        _syncErrorController.ResetErrors();
        _resyncRequest.IsRequested = false;
        _syncRun.Start();
    }

    private SyncState Leave(SyncState nextState)
    {
        return nextState;
    }
}
