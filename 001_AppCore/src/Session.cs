/*
 * Drives a user session through startup, login, sync setup and teardown by calling injected
 * services in a fixed order. Initialize prevents a second start while one is running. It then
 * prepares app data folders, the proxy and the stored user, and either waits for authentication or
 * moves on to ContinueInitializationAfterLogin. That method persists the user, starts the sync
 * process and its IPC channels, and branches into onboarding, consent or
 * ContinueInitializationAfterWelcome. Errors from the Initialize chain go to HandleException,
 * which sets a session state and may log out. Progress flags live in the shared
 * ISessionInitializationFlowState, and FinalizeInitialization is the common end step of the
 * welcome path, HandleException and Uninitialize.
 */
using Common.Enumerations;
using Common.Exceptions;
using Common.Lifecycle;
using Common.Logging;
using Common.Lifecycle;
using Common.Services.ShortcutService;
using Common.Services.ShortcutService.ShortcutInformation;
using Common.UserManagement;
using Core.Crypt;
using Core.Utils.EventManagement;
using Core.DB;
using Core.Services;
using Core.OAuth.TokenRevokers;
using Core.Sync;
using System;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Common.Services.SettingsService;
using App.Core.BackupAndRestore;
using App.Core.CameraUpload;
using App.Core.Crypt.MissingUserKeyNotificator;
using App.Core.HubCommunication;
using App.Core.IPC;
using App.Core.Services;
using App.Core.Services.TeamFolderSyncSetupErrorRepository;
using App.Core.SyncProcessManagement;
using App.Core.WebDav;
using Common.Services;
using Core.MultifolderInterfaces;
using SQLite.DatabaseAdapter;
using Windows.Common.Adapter;
using Core;

namespace App.Core
{
    public class Session : ISession
    {
        private readonly IAllTokensRevoker _allTokensRevoker;
        private readonly IAppCredentialCorruptionHandler _appCredentialCorruptionHandler;
        private readonly IAppInfrastructureService _appInfrastructureService;
        private readonly IAppToSyncCommunicator _appToSyncCommunicator;
        private readonly IAppToUiCommunicator _appToUiCommunicator;
        private readonly IApplication _application;
        private readonly IAuthenticator _authenticator;
        private readonly IAutoPlaySessionRegistrator _autoPlaySessionRegistrator;
        private readonly IAutoStartShortcutService _autoStartShortcutService;
        private readonly IBackupFeatureToggle _backupFeatureToggle;
        private readonly ICameraUploadUIManager _cameraUploadUiManager;
        private readonly IDownloadsFolderService _downloadsFolderService;
        private readonly IInitialSyncHandler _initialSyncHandler;
        private readonly IIpcFailureHandler _ipcFailureHandler;
        private readonly ILogger _logger;
        private readonly IMarketingMessageService _marketingMessageService;
        private readonly IMissingUserKeyNotificator _missingUserKeyNotificator;
        private readonly IMultifolderFeatureContext _multifolderFeatureContext;
        private readonly IOAuthService _oAuthService;
        private readonly IOfficeCloudStorageService _officeCloudStorageService;
        private readonly IPortConfig _portConfig;
        private readonly IPortScanner _portScanner;
        private readonly IProxyService _proxyService;
        private readonly IQuotaThresholdNotificator _quotaThresholdNotificator;
        private readonly IRefreshSharesWorkerController _refreshSharesWorkerController;
        private readonly ISessionInitializationFlowState _sessionInitializationFlowState;
        private readonly ISessionSetupService _sessionSetupService;
        private readonly ISessionState _sessionState;
        private readonly ISessionTearDownService _sessionTearDownService;
        private readonly ISettingsService _settingsService;
        private readonly IShellExtWcfHostManager _wcfHostManager;
        private readonly IShortcutCreationInformationService _shortcutCreationInformationService;
        private readonly IShortcutService _shortcutService;
        private readonly ISyncFolder _syncFolder;
        private readonly ISyncFolderIconService _syncFolderIconService;
        private readonly ISyncFolderService _syncFolderService;
        private readonly ISyncProcessManager _syncProcessManager;
        private readonly ISyncToAppCommunicationHost _syncToAppCommunicationHost;
        private readonly ITeamFolderSyncStateMachine _teamFolderSyncStateMachine;
        private readonly IUserCache _userCache;
        private readonly IUserFromApiService _userFromApiService;
        private readonly IUserFromDatabaseService _userFromDatabaseService;
        private readonly IUserKeyManager _userKeyManager;
        private readonly IWebDavFeatureToggle _webDavFeatureToggle;
        private readonly IWebDavRepository _webDavRepository;

        /// <summary>
        /// FinalizeInitialization replaces this with a fresh source, so each initialization run
        /// gets its own token; Uninitialize cancels the current one only while the state is Waiting
        /// or Connecting.
        /// </summary>
        private CancellationTokenSource _initializeSessionCancellationTokenSource = new CancellationTokenSource();
        /// <summary>
        /// Not readonly because FinalizeInitialization either releases it after a cancelled run or
        /// disposes it and creates a new one-slot semaphore.
        /// </summary>
        private SemaphoreSlim _initializeSemaphore = new SemaphoreSlim(1, 1);
        /// <summary>
        /// Guards the check-and-set of IsInitializing in Initialize and its reset in
        /// FinalizeInitialization, so two concurrent Initialize calls cannot both pass the check.
        /// </summary>
        private readonly object _isInitializingLock = new object();
        /// <summary>
        /// Guards the LogoutInProgress transitions in Logout; the flag is also read once without
        /// this lock as a fast exit.
        /// </summary>
        private readonly object _logoutLock = new object();

        public Session(ILogger logger,
            IUserCache userCache,
            IWebDavRepository webDavRepository,
            IAppInfrastructureService appInfrastructureService,
            IOAuthService oAuthService,
            IUserFromDatabaseService userFromDatabaseService,
            IProxyService proxyService,
            IShortcutService shortcutService,
            ISettingsService settingsService,
            IAutoStartShortcutService autoStartShortcutService,
            ISyncFolderService syncFolderService,
            IMarketingMessageService marketingMessageService,
            IUserFromApiService userFromApiService,
            ISessionSetupService sessionSetupService,
            ISessionTearDownService sessionTearDownService,
            IShortcutCreationInformationService shortcutCreationInformationService,
            IOfficeCloudStorageService officeCloudStorageService,
            IBackupFeatureToggle backupFeatureToggle,
            IAllTokensRevoker allTokensRevoker,
            IUserKeyManager userKeyManager,
            IAutoPlaySessionRegistrator autoPlaySessionRegistrator,
            ICameraUploadUIManager cameraUploadUiManager,
            IWebDavFeatureToggle webDavFeatureToggle,
            IInitialSyncHandler initialSyncHandler,
            IMissingUserKeyNotificator missingUserKeyNotificator,
            ISyncFolderIconService syncFolderIconService,
            IAppCredentialCorruptionHandler appCredentialCorruptionHandler,
            IQuotaThresholdNotificator quotaThresholdNotificator,
            IEventManager eventManager,
            ISyncProcessManager syncProcessManager,
            ISyncToAppCommunicationHost syncToAppCommunicationHost,
            IAppToSyncCommunicator appToSyncCommunicator,
            IRefreshSharesWorkerController refreshSharesWorkerController,
            IShellExtWcfHostManager wcfHostManager,
            IIpcFailureHandler ipcFailureHandler,
            IAppToUiCommunicator appToUiCommunicator,
            IAuthenticator authenticator,
            IDownloadsFolderService downloadsFolderService,
            ISessionInitializationFlowState sessionInitializationFlow,
            IApplication application,
            IPortScanner portScanner,
            IPortConfig portConfig,
            ISessionState sessionState,
            IMultifolderFeatureContext multifolderFeatureContext,
            ITeamFolderSyncStateMachine teamFolderSyncStateMachine,
            ISyncFolder syncFolder)
        {
            _logger = logger;
            _userCache = userCache;
            _webDavRepository = webDavRepository;
            _appInfrastructureService = appInfrastructureService;
            _oAuthService = oAuthService;
            _userFromDatabaseService = userFromDatabaseService;
            _proxyService = proxyService;
            _shortcutService = shortcutService;
            _settingsService = settingsService;
            _syncFolderService = syncFolderService;
            _marketingMessageService = marketingMessageService;
            _userFromApiService = userFromApiService;
            _sessionSetupService = sessionSetupService;
            _sessionTearDownService = sessionTearDownService;
            _shortcutCreationInformationService = shortcutCreationInformationService;
            _officeCloudStorageService = officeCloudStorageService;
            _backupFeatureToggle = backupFeatureToggle;
            _allTokensRevoker = allTokensRevoker;
            _userKeyManager = userKeyManager;
            _autoPlaySessionRegistrator = autoPlaySessionRegistrator;
            _cameraUploadUiManager = cameraUploadUiManager;
            _webDavFeatureToggle = webDavFeatureToggle;
            _initialSyncHandler = initialSyncHandler;
            _syncFolderIconService = syncFolderIconService;
            _appCredentialCorruptionHandler = appCredentialCorruptionHandler;
            _quotaThresholdNotificator = quotaThresholdNotificator;
            _syncProcessManager = syncProcessManager;
            _syncToAppCommunicationHost = syncToAppCommunicationHost;
            _appToSyncCommunicator = appToSyncCommunicator;
            _refreshSharesWorkerController = refreshSharesWorkerController;
            _wcfHostManager = wcfHostManager;
            _ipcFailureHandler = ipcFailureHandler;
            _appToUiCommunicator = appToUiCommunicator;
            _missingUserKeyNotificator = missingUserKeyNotificator;
            _syncFolderIconService = syncFolderIconService;
            _autoStartShortcutService = autoStartShortcutService;
            _logger = logger;
            _authenticator = authenticator;
            _downloadsFolderService = downloadsFolderService;
            _sessionInitializationFlowState = sessionInitializationFlow;
            _application = application;
            _portScanner = portScanner;
            _portConfig = portConfig;
            _sessionState = sessionState;
            _multifolderFeatureContext = multifolderFeatureContext;
            _teamFolderSyncStateMachine = teamFolderSyncStateMachine;
            _syncFolder = syncFolder;

            // Any raise of LogoutEvent calls Logout directly, whether or not an initialization is
            // running; Logout's own flag check absorbs repeated raises.
            eventManager.LogoutEvent += Logout;
        }

        public SessionStateValue CurrentSessionState => _sessionState.CurrentSessionStateValue;

        public bool IsInitializing => _sessionInitializationFlowState.IsInitializing;

        public bool IsInitialStartDone => _sessionInitializationFlowState.IsInitialStartDone;

        public bool LogoutInProgress => _sessionInitializationFlowState.LogoutInProgress;

        public async Task ContinueInitializationAfterLogin()
        {
            // Sets IsInitializing itself, so this path does not depend on Initialize having run
            // first. If PersistUser throws and this was reached from Initialize, the exception
            // goes to HandleException, whose FinalizeInitialization clears the flag.
            _sessionInitializationFlowState.InitializingOnUserChange();
            await PersistUser();
            // Get user
            _userCache.TryGetCurrentUser(out var currentUser);
            _sessionSetupService.SetupOnLogin(currentUser.IsNewUser);
            // Everything below runs after StartSyncCommunication has returned from
            // WaitForPipeInitialization.
            StartSyncCommunication();
            _wcfHostManager.StartWcfServerHost();
            // Connecting is set again because this method can be entered without PerformInitialize
            // having set it; while the state is Connecting, Uninitialize cancels the run.
            _sessionState.CurrentSessionStateValue = SessionStateValue.Connecting;
            _refreshSharesWorkerController.StartRefreshSharesWorker();
            _webDavFeatureToggle.EnableFeature();
            // Check sync folder
            var syncFolderState = CheckSyncFolder();
            // Get (updated) user
            _userCache.TryGetCurrentUser(out currentUser);
            // The user is read again because CheckSyncFolder may have cleared and stored an empty
            // SyncFolderPath. Branch order decides precedence: a required initial sync wins over a
            // resync, and both win over missing consent. Only the last branch finalizes in this
            // call; the others open UI and return with IsInitializing still set.
            if (_initialSyncHandler.RequiresInitialSync(currentUser.IsNewUser))
            {
                await InitialSyncWithNewUi();
            }
            else if (_initialSyncHandler.NeedsReSync(syncFolderState))
            {
                // The actual validation result, for example InvalidPath after its path was
                // cleared, is passed to the onboarding UI.
                await ResyncWithNewUi(syncFolderState);
            }
            else if (!_initialSyncHandler.HasConsented())
            {
                _logger.Info("OpenConsentWindow", null);
                await _appToUiCommunicator.OpenConsentWindow();
            }
            else
            {
                _logger.Info("ContinueInitializationAfterWelcome", null);
                await ContinueInitializationAfterWelcome();
            }
        }

        /// <summary>
        /// Runs the remaining per-user setup and ends with FinalizeInitialization(false). Any throw
        /// before that end escapes to the caller, which on the Initialize path is HandleException.
        /// </summary>
        public async Task ContinueInitializationAfterWelcome()
        {
            // The token is taken once at entry. If Uninitialize cancels the source and
            // FinalizeInitialization then swaps in a new one, this captured token stays cancelled,
            // so the next checkpoint still throws OperationCanceledException. The checkpoints only
            // divide the work into blocks, and a block already started runs to its end.
            var cancellationToken = _initializeSessionCancellationTokenSource.Token;
            cancellationToken.ThrowIfCancellationRequested();
            // The last known account is saved before the first checkpoint, so it is stored even if
            // a later checkpoint cancels the run.
            SaveLastKnownUser();
            _shortcutService.UpdateIfExists(_shortcutCreationInformationService.GetShortcutCreationInformation());
            _userCache.TryGetCurrentUser(out var currentUser);
            _userFromDatabaseService.UpdateDatabaseUserBy(currentUser);
            _officeCloudStorageService.RegisterOrUpdate();
            cancellationToken.ThrowIfCancellationRequested();
            // Download folder
            _downloadsFolderService.LockDownloadsFolder(_syncFolder);
            _multifolderFeatureContext.InitializeMultifolderInfrastructure();
            cancellationToken.ThrowIfCancellationRequested();
            _syncFolderIconService.CreateSyncIconFolder(currentUser.SyncFolderPath);
            _autoPlaySessionRegistrator.RegisterOrUpdateRegistryEntries(_application.ExecutablePath);
            _sessionState.RegisterSessionEvents();
            cancellationToken.ThrowIfCancellationRequested();
            _backupFeatureToggle.Activate();
            _cameraUploadUiManager.TryBeginCameraUploadProcess(Array.Empty<string>());
            // DisableSync in Uninitialize and HandleException undoes this only while the sync
            // connection reports as established.
            _appToSyncCommunicator.EnableSyncUnsafe();
            _missingUserKeyNotificator.NotifyIfNecessary();
            _quotaThresholdNotificator.NotifyIfThresholdExceeded();
            _teamFolderSyncStateMachine.InitState(currentUser.IsTeamFolderSyncEnabled);
            // Marketing Popup
            ShowMarketingNotification();
            // False marks a normal finish: the semaphore is disposed and replaced rather than
            // released, and IsInitializing is cleared.
            FinalizeInitialization(false);
        }

        /// <summary>
        /// Both onboarding paths call PrepareInitialSync first and differ only in isResync and the
        /// folder state passed to the UI.
        /// </summary>
        private async Task InitialSyncWithNewUi()
        {
            _initialSyncHandler.PrepareInitialSync();
            await _appToUiCommunicator.OpenOnBoardingWindows(isResync: false, SyncFolderState.Undefined);
        }

        private async Task ResyncWithNewUi(SyncFolderState syncFolderState)
        {
            _logger.Info($"Re-Sync required due to invalid SyncFolderState: {syncFolderState}");
            _initialSyncHandler.PrepareInitialSync();
            await _appToUiCommunicator.OpenOnBoardingWindows(isResync: true, syncFolderState);
        }

        /// <summary>
        /// Maps an initialization failure to a session state and a follow-up action. The finally
        /// always runs FinalizeInitialization, passing true only for OperationCanceledException, so
        /// only that case releases the semaphore instead of replacing it.
        /// </summary>
        public async Task HandleException(Exception exc)
        {
            var isCancelledOnInitialize = false;
            try
            {
                switch (exc)
                {
                    case Common.Services.AppCredentialCorruptionHandler.AppCredentialCorruptionException appCredentialCorruptionException:
                        // Credential corruption is the only case that leaves the session in
                        // Failed; the general failure and disk-full cases reset it to
                        // Uninitialized.
                        _sessionState.CurrentSessionStateValue = SessionStateValue.Failed;
                        _logger.Error("Failed to initialize session.", appCredentialCorruptionException);
                        // Logout runs before the corruption handler, so when a current user is
                        // cached, tokens are revoked and the database user is logged out before
                        // Handle is called.
                        Logout("Failed to login.");
                        _logger.Error("InitializeSession with semaphore failed.", appCredentialCorruptionException);
                        _appCredentialCorruptionHandler.Handle();
                        break;
                    // Within this class only Uninitialize cancels the initialization token; this
                    // case changes no state and does not log out.
                    case OperationCanceledException:
                        _logger.Info("InitializeSession with semaphore was cancelled.");
                        isCancelledOnInitialize = true;
                        break;
                    // An IPC failure leaves the session state as it was and does not log out.
                    case IPC.SyncCommunicationException syncCommunicationException:
                        _logger.Error("Failed to initialize session", syncCommunicationException);
                        await _ipcFailureHandler.Handle();
                        break;
                    default:
                        // Check if EXCEPTION is a SQLiteException and a disk/db full error
                        // and show appropriate error message and flag for clean re-sync
                        switch (exc)
                        {
                            // Disk-full sets Uninitialized and raises the free-space notification,
                            // but unlike the general case it neither disables sync nor logs out.
                            case SQLite.SQLiteException sqlException when sqlException.IsDiscIsFullBySqLite():
                                _sessionState.CurrentSessionStateValue = SessionStateValue.Uninitialized;
                                _logger.Fatal("Failed to initialize databases, not enough free space");
                                EventManager.NotEnoughFreeSpace();
                                break;
                            default:
                                // Logout below calls Uninitialize when a user is cached and no
                                // logout is running, and Uninitialize sets Failed once its stop
                                // steps succeed. Uninitialized therefore remains only when Logout
                                // returns early or Uninitialize throws before that point.
                                _sessionState.CurrentSessionStateValue = SessionStateValue.Uninitialized;
                                // Disabling sync here also covers the case where Logout returns
                                // early without a cached user and so never reaches Uninitialize.
                                DisableSync();
                                _logger.Error("Failed to initialize session.", exc);
                                EventManager.ShowFailedLogin();
                                Logout("Failed to login.");
                                _logger.Error("InitializeSession with semaphore failed.", exc);
                                break;
                        }
                        break;
                }
            }
            finally
            {
                FinalizeInitialization(isCancelledOnInitialize);
            }
        }

        /// <summary>
        /// Only the first caller passes the lock; a second call while IsInitializing is true
        /// returns at once without waiting for the first to finish.
        /// </summary>
        public virtual async Task Initialize()
        {
            lock (_isInitializingLock)
            {
                if (_sessionInitializationFlowState.IsInitializing)
                {
                    return;
                }

                _sessionInitializationFlowState.InitializingOnAppstart();
            }

            _logger.Info("Initialize Session");

            await _initializeSemaphore.WaitAsync(10);
            try
            {
                // Whatever this chain throws, including ContinueInitializationAfterLogin and
                // ContinueInitializationAfterWelcome when reached from here, is passed to
                // HandleException rather than rethrown here.
                await PerformInitialize();
            }
            catch (Exception exc)
            {
                await HandleException(exc);
            }
        }

        /// <summary>
        /// Stops the session for a logout and always resets the logout flag and the in-memory user
        /// key, even when there is no user or teardown fails.
        /// </summary>
        public void Logout(string logoutMessage)
        {
            // Logout is requested multiple times in e.g. client timeout
            if (_sessionInitializationFlowState.LogoutInProgress) return;
            // The check is repeated inside the lock, so only one caller sets LogoutInProgress when
            // several pass the unlocked check together.
            lock (_logoutLock)
            {
                if (_sessionInitializationFlowState.LogoutInProgress) return;
                _sessionInitializationFlowState.Logout();
            }

            try
            {
                // The UI hears about the logout before the user check, so it is notified even when
                // no user is cached.
                _appToUiCommunicator.SendLogout();
                if (!_userCache.TryGetCurrentUser(out var user))
                {
                    _logger.Warn("CurrentUser is null in Logout");
                    return;
                }

                var currentUserLabel = $"{user.Alias} ({user.Account})";
                _logger.Info($"Try to logout user {currentUserLabel} | Reason : {logoutMessage}");
                // Uninitialize(true) also revokes tokens and logs the database user out.
                // Exceptions from its folder-unlock steps, which sit outside its own try, end in
                // the catch below.
                Uninitialize(true);
                _logger.Info($"Logout user success {currentUserLabel} | Reason : {logoutMessage}");
            }
            catch (Exception exception)
            {
                _logger.Error($"Logout user fails | Reason for logout: {logoutMessage}", exception);
            }
            finally
            {
                // Runs on every path, including the early return for a missing user and a failing
                // Uninitialize.
                _userKeyManager.UnsetUserKeyInMemory();
                lock (_logoutLock)
                {
                    _sessionInitializationFlowState.LogoutFinished();
                }
            }
        }

        /// <summary>
        /// Tears down in a set order. Feature toggles and folder locks go first, then a running
        /// initialization is cancelled. Next come the refresh worker, sync, the IPC channels and
        /// the WCF host, and database connections close last. With isLogout it also clears
        /// IsAuthenticated, revokes tokens and logs out the database user.
        /// </summary>
        public virtual void Uninitialize(bool isLogout)
        {
            DisableBackupAndRestore();
            DisableWebDav();
            _downloadsFolderService.UnlockDownloadsFolder(_syncFolder);
            _multifolderFeatureContext.UnlockAllMultifolder();
            try
            {
                _logger.Info("Uninitialize session");

                // Cancelling while Waiting or Connecting makes an in-flight
                // ContinueInitializationAfterWelcome throw at its next checkpoint.
                // FinalizeInitialization below replaces the source, so a later run starts with an
                // uncancelled token.
                if (IsOnInitialize())
                {
                    _initializeSessionCancellationTokenSource.Cancel();
                }

                if (isLogout)
                {
                    _sessionInitializationFlowState.UnauthenticateOnLogout();
                }

                _refreshSharesWorkerController.StopRefreshSharesWorker();
                // DisableSync only acts while IsConnectionEstablished is true, and it is called
                // here before the communicator is closed.
                DisableSync();
                _appToSyncCommunicator.Close();
                _syncProcessManager.StopSyncProcess();
                _syncToAppCommunicationHost.Stop();
                _wcfHostManager.StopWcfServerHost();
                _sessionState.UnregisterSessionEvents();
                // Failed is set after each teardown that gets this far, logout or not, and it
                // replaces any state the caller set before.
                _sessionState.CurrentSessionStateValue = SessionStateValue.Failed;

                if (isLogout)
                {
                    _allTokensRevoker.RevokeAllTokens();
                    _userFromDatabaseService.Logout();
                }

                _sessionTearDownService.DisposeDatabaseConnections();
            }
            catch (Exception exception)
            {
                _logger.Warn("Uninitialize failed.", exception);
            }
            finally
            {
                // Runs even if teardown threw, so IsInitializing is cleared and the semaphore
                // renewed after each Uninitialize call.
                FinalizeInitialization(false);
            }
        }

        /// <summary>
        /// Only InvalidPath clears the stored folder path; every result, including InvalidPath, is
        /// returned for NeedsReSync to judge.
        /// </summary>
        private SyncFolderState CheckSyncFolder()
        {
            var validationResult = _syncFolderService.ValidateSyncFolderOnInitializeSession();
            if (validationResult == SyncFolderState.InvalidPath)
            {
                _logger.Warn("Invalid SyncFolder path");
                ResetFolderPaths();
            }

            return validationResult;
        }

        /// <summary>
        /// Deactivation errors are logged and swallowed so Uninitialize goes on with its remaining
        /// steps.
        /// </summary>
        private void DisableBackupAndRestore()
        {
            try
            {
                _backupFeatureToggle.Deactivate();
            }
            catch (Exception exception)
            {
                _logger.Error("Backup And Restore Deactivation failed: ", exception);
            }
        }

        /// <summary>
        /// Returns without action when the communicator reports no established connection. A false
        /// result is logged as a state-machine timeout, and exceptions are logged rather than
        /// rethrown.
        /// </summary>
        private void DisableSync()
        {
            try
            {
                // Might be false if sync could not be started successfully
                if (!_appToSyncCommunicator.IsConnectionEstablished)
                {
                    return;
                }

                var wasSuccessful = _appToSyncCommunicator.DisableSync();
                if (!wasSuccessful)
                {
                    _logger.Error("Sync disable failed due to state-machine timeout");
                }
            }
            catch (Exception exception)
            {
                _logger.Error("Sync Deactivation failed: ", exception);
            }
        }

        /// <summary>
        /// Same log-and-continue handling as DisableBackupAndRestore.
        /// </summary>
        private void DisableWebDav()
        {
            try
            {
                _webDavFeatureToggle.Deactivate();
            }
            catch (Exception exception)
            {
                _logger.Error("WebDav Deactivation failed: ", exception);
            }
        }

        /// <summary>
        /// Ends an initialization run. The cancellation source is replaced so the next run starts
        /// uncancelled, and the UI gets fresh user info. IsInitializing is cleared last, under the
        /// lock Initialize uses, so a new Initialize passes its check only after the other steps
        /// are done.
        /// </summary>
        private void FinalizeInitialization(bool isCancelledOnInitialize)
        {
            // The current initialization is terminated completely
            _initializeSessionCancellationTokenSource = new CancellationTokenSource();
            if (isCancelledOnInitialize)
            {
                // Release semaphore for parallel initialization
                _logger.Info("InitializeSession: Release semaphore");
                _initializeSemaphore.Release();
            }
            else
            {
                // No parallel initialization
                _logger.Info("InitializeSession: Dispose semaphore");
                _initializeSemaphore.Dispose();
                _initializeSemaphore = new SemaphoreSlim(1, 1);
            }

            PushUserInfoToUi();

            lock (_isInitializingLock)
            {
                _sessionInitializationFlowState.InitializeFinished();
            }
        }

        private void PushUserInfoToUi()
        {
            _appToUiCommunicator.UpdateUserInfo();
        }

        /// <summary>
        /// Runs PerformInitialStartUp once per instance. The flag is set only after it returns, so
        /// a throw leaves it unset and the next Initialize retries the database setup.
        /// </summary>
        private void HandleInitialStart()
        {
            if (_sessionInitializationFlowState.IsInitialStartDone) return;

            PerformInitialStartUp();
            _sessionInitializationFlowState.InitialStartDone();
        }

        private void SetRefreshTokenFromCurrentUser()
        {
            _userCache.TryGetCurrentUser(out var applicationScope);
            // Only a non-blank stored refresh token is handed to the OAuth service; a blank one is
            // ignored.
            if (!string.IsNullOrWhiteSpace(applicationScope.RefreshToken))
            {
                _oAuthService.SetRefreshToken(applicationScope.RefreshToken);
            }
        }

        private void InitializeProxy()
        {
            if (!ShouldValidateProxySettings()) return;

            _proxyService.ApplyWebProxyIfValid();
        }

        /// <summary>
        /// A user counts as new when nothing is cached; PersistUser uses this to decide whether an
        /// API failure ends the login.
        /// </summary>
        private bool IsNewUser()
        {
            return !_userCache.HasCurrentUser();
        }

        /// <summary>
        /// These are the two states set during PerformInitialize, Waiting while authentication is
        /// pending and Connecting otherwise, and the only ones in which Uninitialize cancels the
        /// run.
        /// </summary>
        private bool IsOnInitialize()
        {
            return
                _sessionState.CurrentSessionStateValue == SessionStateValue.Waiting ||
                _sessionState.CurrentSessionStateValue == SessionStateValue.Connecting;
        }

        /// <summary>
        /// InitializeProxy runs before HandleInitialStart, so on the first start the proxy is
        /// applied before the databases and stored user are loaded.
        /// </summary>
        private async Task PerformInitialize()
        {
            _sessionState.CurrentSessionStateValue = SessionStateValue.Connecting;
            _appInfrastructureService.EnsureCommonAppDataFolders();
            InitializeProxy();
            HandleInitialStart();
            _autoStartShortcutService.CreateAutoStartShortcut(_application.ExecutablePath);

            var isAuthenticationRequired = await _oAuthService.IsAuthenticationRequired();
            // In the authentication branch the method returns after PerformAuthentication without
            // finalizing, leaving IsInitializing true.
            if (isAuthenticationRequired)
            {
                _sessionState.CurrentSessionStateValue = SessionStateValue.Waiting;
                await _authenticator.PerformAuthentication();
            }
            else
            {
                await ContinueInitializationAfterLogin();
            }
        }

        /// <summary>
        /// Opens the WebDav and user databases and loads the current user from the database; with
        /// no stored user the refresh-token step is skipped.
        /// </summary>
        private void PerformInitialStartUp()
        {
            _webDavRepository.InitializeDatabase();
            _userFromDatabaseService.InitializeDatabase();
            _userFromDatabaseService.InitializeCurrenUserFromDb();
            if (!_userCache.HasCurrentUser()) return;

            SetRefreshTokenFromCurrentUser();
        }

        /// <summary>
        /// IsAuthenticated is set before the API call. A WebException is swallowed for a user
        /// already cached, who continues with stored data. With no cached user the flag is cleared
        /// and LoginFailedException is thrown. Other exception types propagate with IsAuthenticated
        /// left true.
        /// </summary>
        private async Task PersistUser()
        {
            _sessionInitializationFlowState.UserAuthenticated();
            try
            {
                await _userFromApiService.InitializeUserWithRespectToApi();
            }
            catch (WebException)
            {
                if (IsNewUser())
                {
                    _sessionInitializationFlowState.UnauthenticatedUser();
                    throw new LoginFailedException();
                }
            }
        }

        private void ResetFolderPaths()
        {
            _userCache.TryGetCurrentUser(out var user);
            user.SyncFolderPath = string.Empty;
            // The cleared path is stored through UpdateDatabaseUserBy.
            _userFromDatabaseService.UpdateDatabaseUserBy(user);
        }

        private void SaveLastKnownUser()
        {
            _userCache.TryGetCurrentUser(out var user);
            _settingsService.LastKnownUser = user.Account;
            // Settings are saved right away, so the account survives even if a later step of the
            // welcome path fails.
            _settingsService.Save();
        }

        /// <summary>
        /// The proxy is applied on the first start and whenever the user is not authenticated.
        /// After a logout, for example, IsInitialStartDone stays true but IsAuthenticated is false,
        /// so the next Initialize applies the proxy again.
        /// </summary>
        private bool ShouldValidateProxySettings()
        {
            return !_sessionInitializationFlowState.IsInitialStartDone ||
                !_sessionInitializationFlowState.IsAuthenticated;
        }

        /// <summary>
        /// Errors are logged and swallowed so they cannot stop ContinueInitializationAfterWelcome
        /// before its FinalizeInitialization.
        /// </summary>
        private void ShowMarketingNotification()
        {
            try
            {
                _marketingMessageService.ShowMessages();
            }
            catch (Exception exception)
            {
                _logger.Error("Failed to show notifications!", exception);
            }
        }

        /// <summary>
        /// The user key manager is initialized first. Then a free port between MinSyncPort and
        /// MaxSyncPort is picked, and the host starts on it before the sync process is launched.
        /// The method then waits for the pipe.
        /// </summary>
        private void StartSyncCommunication()
        {
            _userKeyManager.Initialize();
            var port = _portScanner.GetFreePort(_portConfig.MinSyncPort, _portConfig.MaxSyncPort);
            _syncToAppCommunicationHost.Start(port);
            _syncProcessManager.StartSyncProcess();
            _logger.Info("Initialize communication with sync started");
            _appToSyncCommunicator.WaitForPipeInitialization();
            _logger.Info("Initialize communication with sync succeeded");
        }
    }
}
