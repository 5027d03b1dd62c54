/*
 * Connects the client UI and the application core over SignalR in both directions. UiMessageBroker
 * receives each UI call and turns it into IHub.InvokeAction for a matching action type. Hub looks
 * that action up in IActionRepository and runs it with a HubActionChannel carrying the data and
 * the hub itself. Outgoing messages take the reverse path: Hub resolves UiBrokerReflectionHelper
 * from the web host it started, finds the IUiMessageBroker method named after the message enum
 * value, and invokes it on all connected clients through UiBrokerMethodInfo. StartupServer must
 * run before any SendMessageAsync call, because both overloads read the host it creates.
 */
using Autofac;
using Common;
using Common.Infrastructure;
using Common.IoC;
using Hub.Infrastructure;
using System.Threading.Tasks;
using Hub.Interfaces;
using Microsoft.AspNetCore.Hosting;
using Hub.Common;
using Hub.Exceptions;
using Hub.Common.MessageData;
using Hub.Common.MessageData.CameraUpload;
using Hub.Common.MessageData.ErrorReport;
using Hub.Common.MessageData.Multifolder;
using Microsoft.Extensions.DependencyInjection;
using App.Core.HubCommunication.Interfaces;
using App.Core.HubCommunication;
using App.Core.HubCommunication.Backup;
using App.Core.HubCommunication.CameraUpload;
using App.Core.HubCommunication.Consent;
using App.Core.HubCommunication.Crypt;
using App.Core.HubCommunication.DeleteDb;
using App.Core.HubCommunication.Drive;
using App.Core.HubCommunication.Features;
using App.Core.HubCommunication.Lifecycle;
using App.Core.HubCommunication.Login;
using App.Core.HubCommunication.Multifolder;
using App.Core.HubCommunication.Network;
using App.Core.HubCommunication.OnBoarding;
using App.Core.HubCommunication.SendErrorReport;
using App.Core.HubCommunication.Shares;
using App.Core.HubCommunication.Storage;
using App.Core.HubCommunication.SyncErrors;
using App.Core.HubCommunication.Synchronization;
using App.Core.HubCommunication.SyncProgress;
using App.Core.HubCommunication.SignalRBoilerplate;
using Microsoft.Extensions.Logging;

namespace Hub
{
    /// <summary>
    /// SignalR hub the UI calls into. A connection only counts as active after the handshake in
    /// OnConnectedAsync and CommunicationWindowResponse, where TryAddConnection must succeed.
    /// Losing a registered connection starts a wait for reconnection, and the app is asked to
    /// restart the UI if nothing reconnects.
    /// </summary>
    [NoIocRegistrationRequiredAttribute]
    public class UiMessageBroker : Microsoft.AspNetCore.SignalR.Hub<IUiMessageBroker>, IUiToAppMethods
    {
        /// <summary>
        /// Shared record of the accepted UI connection; it is read again after the reconnection
        /// wait, so it must outlive any single hub instance.
        /// </summary>
        private readonly ISingleConnectionManager _connectionManager;
        /// <summary>
        /// Entry point into the application core; every request method below forwards through it.
        /// </summary>
        private readonly App.Core.HubCommunication.Interfaces.IHub _hub;
        private const int MaxTryCount = 60; // Max time = MaxTryCount * RetryTimeout = 1 min
        private const int RetryTimeout = 1000; // in milliseconds

        /// <summary>
        /// SignalR creates a hub instance per invocation, so both lookups in the static
        /// IoCContainer run on every call rather than once.
        /// </summary>
        public UiMessageBroker()
        {
            _hub = IoCContainer.Resolve<App.Core.HubCommunication.Interfaces.IHub>();
            _connectionManager = IoCContainer.Resolve<ISingleConnectionManager>();
        }

        #region Hub Callbacks
        /// <summary>
        /// The connection is not registered here; the client is only asked to answer, and
        /// CommunicationWindowResponse does the registration.
        /// </summary>
        public override async Task OnConnectedAsync()
        {
            System.Console.WriteLine("UI Connected, id: " + Context.ConnectionId);
            await base.OnConnectedAsync();
            // Sent after base.OnConnectedAsync so the caller is fully set up on the hub before it
            // is asked to respond.
            await Clients.Caller.RequestCommunicationWindowResponse();
        }

        /// <summary>
        /// The restart logic runs only when TryRemoveConnection reports that this id was removed;
        /// any other disconnect ends after the base call.
        /// </summary>
        public override async Task OnDisconnectedAsync(System.Exception exception)
        {
            await base.OnDisconnectedAsync(exception);

            if (_connectionManager.TryRemoveConnection(Context.ConnectionId)) // we did a real disconnect
            {
                // Returns early as soon as any connection is active, for example one registered by
                // a new CommunicationWindowResponse during the pause.
                await WaitForReconnection();  // Wait for UI reconnection - it might be normal due to suspend/reactivate cycle

                if (!_connectionManager.HasActiveConnection) // No, it was not a reconnection
                {
                    // Notify, the application to restart the UI
                    System.Console.WriteLine("Could not reconnect, calling App to restart UI");
                    // Only reached when about 60 s passed with no active connection.
                    await _hub.InvokeAction<RestartUiAction>();
                }
                else
                {
                    System.Console.WriteLine("Could reconnect, aborting UI restart");
                }
            }
        }
        #endregion

        /// <summary>
        /// The client is told to connect its communication window before the app-side action runs.
        /// The action type is fully qualified because it shares its simple name with this method.
        /// </summary>
        public async Task ConnectCommunicationWindow()
        {
            await Clients.Caller.ConnectCommunicationWindow();
            await _hub.InvokeAction<App.Core.HubCommunication.ConnectCommunicationWindow>();
        }

        public async Task CommunicationWindowResponse()
        {
            System.Console.WriteLine("Communication Window responded");
            // TryAddConnection decides whether this connection becomes the active one. On failure,
            // RejectConnection has to be sent before Context.Abort closes the connection, or the
            // client would never receive it.
            if (!_connectionManager.TryAddConnection(Context.ConnectionId))
            {
                await Clients.Caller.RejectConnection();
                Context.Abort();
            }
            else
            {
                await _hub.InvokeAction<CommunicationWindowResponseAction>(); // execution order matters (cannot be reordered with the previous 2 statements)
            }
        }

        /// <summary>
        /// Forwards the UI heartbeat to the app without any data.
        /// </summary>
        public async Task UxHeartbeatRequest()
        {
            await _hub.InvokeAction<UxHeartbeatAction>();
        }

        /// <summary>
        /// Polls HasActiveConnection before each 1000 ms delay. With MaxTryCount 60 the loop sleeps
        /// at most 60 times. If a connection appears during the 5th delay, the check before try #6
        /// exits. After the 60th delay tryCounter is 61 and the loop ends without a further check,
        /// which the caller's own HasActiveConnection test covers. Because OnDisconnectedAsync
        /// awaits this, disconnect handling can last about a minute.
        /// </summary>
        private async Task WaitForReconnection()
        {
            int tryCounter = 1;
            while (tryCounter <= MaxTryCount && !_connectionManager.HasActiveConnection)
            {
                System.Console.WriteLine($"Reconnection try #{tryCounter}");
                tryCounter++;
                await Task.Delay(RetryTimeout);
            }
        }


        /// <summary>
        /// Like the remaining methods, this one only forwards to IHub.InvokeAction with the action
        /// type for the request. These methods return no value, so any answer to the UI has to be
        /// sent as a separate client call.
        /// </summary>
        public async Task GetUseShellExtensions()
        {
            await _hub.InvokeAction<App.Core.HubCommunication.GetUseShellExtensions>();
        }

        /// <summary>
        /// Methods with a parameter pass it unchanged as the IHubMessageData of the action's
        /// channel; parameterless ones create a channel without data.
        /// </summary>
        public async Task SetUseShellExtensions(UseShellExtensionsData data)
        {
            await _hub.InvokeAction<SetUseShellExtensionsAction>(data);
        }
        
        public async Task GetExistingBackups()
        {
            await _hub.InvokeAction<GetExistingBackupsAction>();
        }
        
        public async Task DeleteBackup(DeleteBackupRequest data)
        {
            await _hub.InvokeAction<DeleteBackupAction>(data);
        }
        
        public async Task RestoreMobileBackupRequest(RestoreMobileBackupRequest data)
        {
            await _hub.InvokeAction<RestoreMobileBackupAction>(data);
        }
        
        public async Task CancelBackupOrRestoreRequest()
        {
            await _hub.InvokeAction<CancelBackupOrRestoreAction>();
        }
        
        public async Task GetBackupConfigurationRequest()
        {
            await _hub.InvokeAction<GetBackupConfigurationRequestAction>();
        }
        
        public async Task LoadBackupFileTreeRequest()
        {
            await _hub.InvokeAction<LoadBackupFileTreeAction>();
        }
        
        public async Task LoadBackupFileTreeChildrenRequest(BackupFileTreePathData data)
        {
            await _hub.InvokeAction<LoadBackupFileTreeChildrenAction>(data);
        }
        
        public async Task SaveBackupConfigurationRequest(SaveBackupConfigurationData data)
        {
            await _hub.InvokeAction<SaveBackupConfigurationAction>(data);
        }
        
        public async Task LoadRestoreFileTreeRequest(LoadRestoreTreeRequest request)
        {
            await _hub.InvokeAction<LoadRestoreFileTreeAction>(request);
        }
        
        public async Task CancelLoadRestoreFileTreeRequest(CancelLoadRestoreTreeRequest data)
        {
            await _hub.InvokeAction<CancelLoadRestoreFileTreeAction>(data);
        }
        
        public async Task RestoreWindowsBackupRequest(RestoreWindowsBackupRequest request)
        {
            await _hub.InvokeAction<RestoreWindowsBackupAction>(request);
        }
        
        public async Task StartManualBackupRequest()
        {
            await _hub.InvokeAction<StartManualBackupRequestAction>();
        }
        
        public async Task RegisterBackupAndRestoreEventsRequest()
        {
            await _hub.InvokeAction<RegisterBackupAndRestoreProgressReportingEventsAction>();
        }
        
        public async Task GetErrorInfoRequest()
        {
            await _hub.InvokeAction<GetErrorsAction>();
        }
        
        public async Task GetBackupErrorsRequest()
        {
            await _hub.InvokeAction<GetBackupErrorsAction>();
        }
        
        public async Task GetRestoreErrorsRequest()
        {
            await _hub.InvokeAction<GetRestoreErrorsAction>();
        }
        
        public async Task BlacklistDeviceForCameraUploadRequest(BlacklistDeviceData data)
        {
            await _hub.InvokeAction<BlacklistDeviceForCameraUploadAction>(data);
        }
        
        /// <summary>
        /// The parameter type has the same name as this method; the action that runs is
        /// StartCameraUploadAction.
        /// </summary>
        public async Task StartCameraUpload(StartCameraUpload data)
        {
            await _hub.InvokeAction<StartCameraUploadAction>(data);
        }
        
        public async Task CancelCameraUpload()
        {
            await _hub.InvokeAction<CancelCameraUploadAction>();
        }
        
        public async Task ConnectedDevicesRequest()
        {
            await _hub.InvokeAction<ConnectedDevicesAction>();
        }
        
        public async Task SetConsent(ConsentData consentData)
        {
            await _hub.InvokeAction<SetConsentAction>(consentData);
        }
        
        public async Task GetConsentRequest()
        {
            await _hub.InvokeAction<GetConsentAction>();
        }
        
        public async Task CreateKey(KeyData data)
        {
            await _hub.InvokeAction<CreateKeyAction>(data);
        }
        
        public async Task GetKeyAsQrCode(CryptKeyDataRequest request)
        {
            await _hub.InvokeAction<GetKeyAsQrCodeAction>(request);
        }
        
        public async Task ExportKey(ExportKeyRequest data)
        {
            await _hub.InvokeAction<ExportKeyAction>(data);
        }
        
        public async Task DeleteKey()
        {
            await _hub.InvokeAction<DeleteKeyAction>();
        }
        
        public async Task DecryptData(DecryptDataRequest data)
        {
            await _hub.InvokeAction<DecryptDataAction>(data);
        }
        
        public async Task CreateContainer(CreateContainerRequest data)
        {
            await _hub.InvokeAction<CreateContainerAction>(data);
        }
        
        public async Task ChangeCryptKeyPassword(ChangeCryptKeyPasswordData data)
        {
            await _hub.InvokeAction<ChangeKeyPasswordAction>(data);
        }
        
        public async Task GetLocalCryptContainerCount()
        {
            await _hub.InvokeAction<GetLocalCryptContainerCountAction>();
        }
        
        public async Task ImportCryptKey(ImportKeyRequestData data)
        {
            await _hub.InvokeAction<ImportKeyAction>(data);
        }
        
        public async Task DeleteCryptEntries(DeleteCryptEntriesData data)
        {
            await _hub.InvokeAction<DeleteCryptEntriesAction>(data);
        }
        
        public async Task DeleteDbRequest()
        {
            await _hub.InvokeAction<DeleteDbAction>();
        }
        
        public async Task DeleteLocalUserContextRequest()
        {
            await _hub.InvokeAction<DeleteLocalUserContextAction>();
        }
        
        public async Task GetAvailableDriveLetters()
        {
            await _hub.InvokeAction<GetAvailableDriveLettersAction>();
        }
        
        public async Task SetUpDriveRequest(SetUpDriveRequestData data)
        {
            await _hub.InvokeAction<SetUpDriveAction>(data);
        }
        
        public async Task GetDriveConfigRequest()
        {
            await _hub.InvokeAction<GetDriveConfigAction>();
        }
        
        public async Task ChangeDriveRequest(ChangeDriveRequest data)
        {
            await _hub.InvokeAction<ChangeDriveAction>(data);
        }
        
        public async Task GetFeatureActivation()
        {
            await _hub.InvokeAction<GetFeatureActivationAction>();
        }
        
        public async Task CloseAppRequest()
        {
            await _hub.InvokeAction<CloseAppAction>();
        }

        public async Task LocaleRequest()
        {
            await _hub.InvokeAction<LocaleAction>();
        }
        
        public async Task GetClientInfo()
        {
            await _hub.InvokeAction<GetClientInfoAction>();
        }
        
        public async Task LoginRequest(LoginData data)
        {
            await _hub.InvokeAction<LoginAction>(data);
        }
        
        public async Task LogoutRequest()
        {
            await _hub.InvokeAction<LogoutAction>();
        }
        
        public async Task GetLoginInfo()
        {
            await _hub.InvokeAction<GetLoginInfoAction>();
        }
        
        public async Task GetMediaUploadState()
        {
            await _hub.InvokeAction<GetMediaUploadStateAction>();
        }
        
        public async Task SetMediaUploadState(MediaUploadData data)
        {
            await _hub.InvokeAction<SetMediaUploadStateAction>(data);
        }
        
        public async Task MultifolderListRequest()
        {
            await _hub.InvokeAction<MultifolderListRequestAction>();
        }
        
        /// <summary>
        /// The action type is qualified with its OnBoarding namespace because it has the same
        /// simple name as this method.
        /// </summary>
        public async Task MultifolderListInitialSyncRequest()
        {
            await _hub.InvokeAction<App.Core.HubCommunication.OnBoarding.MultifolderListInitialSyncRequest>();
        }
        
        public async Task MultifolderConfirmAddRequest(MultifolderConfirmAddData data)
        {
            await _hub.InvokeAction<MultifolderConfirmAddAction>(data);
        }
        
        /// <summary>
        /// The action type is spelled MultiFolderConfirmMergeAction with a capital F, unlike the
        /// request name.
        /// </summary>
        public async Task MultifolderConfirmMergeRequest(MultifolderConfirmMergeData data)
        {
            await _hub.InvokeAction<MultiFolderConfirmMergeAction>(data);
        }
        
        public async Task AddMultifolderFromSettingsRequest(AddMultifolderFromSettingsData data)
        {
            await _hub.InvokeAction<AddMultifolderFromSettingsAction>(data);
        }
        
        public async Task RemoveMultifolderFromSettingsRequest(RemoveMultifolderFromSettingsData data)
        {
            await _hub.InvokeAction<RemoveMultifolderFromSettingsAction>(data);
        }
        
        public async Task GetProxySettings()
        {
            await _hub.InvokeAction<GetProxySettingsAction>();
        }
        
        public async Task SetProxySettings(ProxySettingsData data)
        {
            await _hub.InvokeAction<SetProxySettingsAction>(data);
        }
        
        public async Task GetConnectivityStatus()
        {
            await _hub.InvokeAction<GetConnectivityStatusAction>();
        }
        
        public async Task GetInitialSyncDataRequest()
        {
            await _hub.InvokeAction<GetInitialSyncDataAction>();
        }
        
        public async Task SetUpInitialSyncRequest(SetUpInitialSyncRequestData data)
        {
            await _hub.InvokeAction<SetUpInitialSyncAction>(data);
        }
        
        public async Task GetInitialOnBoardingTreeViewData()
        {
            await _hub.InvokeAction<GetInitialOnBoardingTreeViewDataAction>();
        }
        
        public async Task ShowMarketingMessageRequest()
        {
            await _hub.InvokeAction<ShowMarketingMessageAction>();
        }
        
        public async Task ExportErrorReportRequest(ExportErrorReportData data)
        {
            await _hub.InvokeAction<ExportErrorReportAction>(data);
        }
        
        public async Task CollectErrorReportRequest()
        {
            await _hub.InvokeAction<CollectErrorReportAction>();
        }
        
        public async Task GetShareLinkRequest(GetShareLinkRequest data)
        {
            await _hub.InvokeAction<GetShareLinkAction>(data);
        }
        
        public async Task UpdateShareRequest(ShareSettingsData settingsData)
        {
            await _hub.InvokeAction<UpdateShareAction>(settingsData);
        }
        
        public async Task GetFolderShareSettingsRequest(GetFolderShareSettingsRequest data)
        {
            await _hub.InvokeAction<GetFolderShareSettingsAction>(data);
        }
        
        public async Task GetFileShareSettingsRequest(GetFileShareSettingsRequest data)
        {
            await _hub.InvokeAction<GetFileShareSettingsAction>(data);
        }
        
        public async Task SubscribeToStorageData()
        {
            await _hub.InvokeAction<StorageDataAction>();
        }
        
        public async Task GetSyncFolderPath()
        {
            await _hub.InvokeAction<GetSyncFolderPathAction>();
        }
        
        public async Task MoveSyncFolder(SyncFolderPathData data)
        {
            await _hub.InvokeAction<MoveSyncFolderAction>(data);
        }
        
        public async Task GetSyncErrorsRequest()
        {
            await _hub.InvokeAction<GetSyncErrorsAction>();
        }
        
        public async Task GetTeamFolderSyncState()
        {
            await _hub.InvokeAction<GetTeamFolderStateAction>();
        }
        
        public async Task SetTeamFolderSyncState(TeamFolderSyncData data)
        {
            await _hub.InvokeAction<SetTeamFolderSyncStateAction>(data);
        }
        
        public async Task GetSelectiveSyncState()
        {
            await _hub.InvokeAction<GetSelectiveSyncStateAction>();
        }
        
        public async Task SetSelectiveSyncState(SelectiveSyncState data)
        {
            await _hub.InvokeAction<SetSelectiveSyncStatusAction>(data);
        }
        
        public async Task GetTreeViewData()
        {
            await _hub.InvokeAction<GetTreeViewDataAction>();
        }
        
        public async Task GetOnDemandTreeViewNodes(OnDemandNodesRequest data)
        {
            await _hub.InvokeAction<GetOnDemandTreeViewNodesAction>(data);
        }
        
        public async Task ClearTreeViewCache()
        {
            await _hub.InvokeAction<ClearTreeViewCacheAction>();
        }
        
        public async Task GetSyncTransferInfo()
        {
            await _hub.InvokeAction<GetSyncTransferInfoAction>();
        }
        
        public async Task StartSync()
        {
            await _hub.InvokeAction<StartSyncAction>();
        }
        
        public async Task PauseSync()
        {
            await _hub.InvokeAction<PauseSyncAction>();
        }
        
        /// <summary>
        /// Registration for updates is handled entirely by the action; this hub keeps no record of
        /// which client registered.
        /// </summary>
        public async Task RegisterToSyncStateUpdates()
        {
            await _hub.InvokeAction<RegisterToSyncStateUpdatesAction>();
        }
        
        public async Task ToggleSyncState()
        {
            await _hub.InvokeAction<ToggleSyncStateAction>();
        }
        
        public async Task EnableSync()
        {
            await _hub.InvokeAction<EnableSyncAction>();
        }
        
        public async Task TeamfolderToggleErrorIgnoreRequest()
        {
            await _hub.InvokeAction<TeamfolderToggleErrorIgnoreAction>();
        }
        
        public async Task TeamFolderToggleErrorResumeRequest()
        {
            await _hub.InvokeAction<TeamFolderToggleErrorResumeAction>();
        }
    }
    
    /// <summary>
    /// Application-side implementation of IHub. It owns the web host that serves UiMessageBroker
    /// and dispatches actions by their type; _webHost stays null until StartupServer runs.
    /// </summary>
    public class Hub : App.Core.HubCommunication.Interfaces.IHub
    {
        private IWebHost _webHost;
        /// <summary>
        /// Maps each action type to the instance that executes it.
        /// </summary>
        private readonly IActionRepository _actionRepository;
        /// <summary>
        /// Resolves services from the started web host's container, which is separate from the
        /// static IoCContainer.
        /// </summary>
        private readonly INetCoreServiceLocator _netCoreServiceLocator;

        public Hub(IActionRepository actionRepository, INetCoreServiceLocator netCoreServiceLocator)
        {
            _actionRepository = actionRepository;
            _netCoreServiceLocator = netCoreServiceLocator;
        }

        /// <summary>
        /// Builds an ASP.NET Core web host bound only to localhost on the given port, adds hub
        /// services through HubIoCConfig and the pipeline from Startup, then starts it. Start
        /// returns once the server is listening and does not block for the host's lifetime. If the
        /// port is already taken, startup fails with an exception.
        /// </summary>
        public void StartupServer(int freePort)
        {

            _webHost = Microsoft.AspNetCore.WebHost.CreateDefaultBuilder()
            .ConfigureServices(collection => HubIoCConfig.AddHubServices(collection))
            .UseUrls($"http://localhost:{freePort}")
            .UseStartup<Startup>()
            .ConfigureLogging(SetLoglevelDependingOnBuildConfiguration())
                .Build();
            _webHost.Start();

        }

        /// <summary>
        /// Resolves the reflection helper from the host's container on each call, looks up the
        /// client method named after the enum value, and invokes it for all clients. For example,
        /// an App2Ui value named X needs a one-parameter IUiMessageBroker method called X. A call
        /// before StartupServer fails in LocateService with NullReferenceException, which is not
        /// turned into ResultMethodNotFound.
        /// </summary>
        public async Task SendMessageAsync<T>(HubMessageNames.App2Ui messageName, T data) where T : IHubMessageData
        {
            var reflectionHelper = _netCoreServiceLocator.LocateService<IUiBrokerReflectionHelper>(_webHost);
            var methodInfo = reflectionHelper.MethodInfoForUiBroker(messageName.ToString());
            await methodInfo.Invoke(data);
        }

        /// <summary>
        /// Same lookup as above, but the matching method must take no parameters, or reflection
        /// throws TargetParameterCountException.
        /// </summary>
        public async Task SendMessageAsync(HubMessageNames.App2Ui messageName)
        {
            var reflectionHelper = _netCoreServiceLocator.LocateService<IUiBrokerReflectionHelper>(_webHost);
            var methodInfo = reflectionHelper.MethodInfoForUiBroker(messageName.ToString());
            await methodInfo.Invoke();
        }

        /// <summary>
        /// Each call gets a new HubActionChannel holding this hub and the request data; every
        /// UiMessageBroker request ends up here.
        /// </summary>
        public async Task InvokeAction<THubAction>(IHubMessageData data) where THubAction : IHubAction
        {
            var hubActionChannel = new HubActionChannel(data, this);
            await FindAndInvokeAction<THubAction>(hubActionChannel);
        }

        public async Task InvokeAction<THubAction>() where THubAction : IHubAction
        {
            var hubActionChannel = new HubActionChannel(this);
            await FindAndInvokeAction<THubAction>(hubActionChannel);
        }

        /// <summary>
        /// Awaits Execute, so the UI request that started the action completes only when the action
        /// does, and the action's exceptions propagate back to that request.
        /// </summary>
        private async Task FindAndInvokeAction<THubAction>(HubActionChannel channel)
            where THubAction : IHubAction
        {
            await _actionRepository.FindAction<THubAction>().Execute(channel);
        }

        /// <summary>
        /// The filters are the same in every build: both the SignalR and the HTTP connection
        /// categories get Information as their minimum level.
        /// </summary>
        private static System.Action<ILoggingBuilder> SetLoglevelDependingOnBuildConfiguration()
        {
            return logging =>
            {
                logging.AddFilter("Microsoft.AspNetCore.SignalR", Microsoft.Extensions.Logging.LogLevel.Information);
                logging.AddFilter("Microsoft.AspNetCore.Http.Connections", Microsoft.Extensions.Logging.LogLevel.Information);
            };
        }
    }

    /// <summary>
    /// Reads from the given host's service provider. For an unregistered reference type, GetService
    /// yields null and the cast passes it through, so callers get null rather than an exception.
    /// </summary>
    public class NetCoreServiceLocator : INetCoreServiceLocator
    {
        public TService LocateService<TService>(IWebHost host)
        {
            return (TService)host.Services.GetService(typeof(TService));
        }
    }

    [NoIocRegistrationRequiredAttribute]
    public class UiBrokerReflectionHelper : IUiBrokerReflectionHelper
    {
        /// <summary>
        /// Injected by the host's container; gives access to all clients of UiMessageBroker from
        /// outside a hub invocation.
        /// </summary>
        private readonly Microsoft.AspNetCore.SignalR.IHubContext<UiMessageBroker, IUiMessageBroker> _hubContext;

        public UiBrokerReflectionHelper(Microsoft.AspNetCore.SignalR.IHubContext<UiMessageBroker, IUiMessageBroker> hubContext)
        {
            _hubContext = hubContext;
        }

        /// <summary>
        /// Reflects over the runtime proxy type behind Clients.All rather than over the interface,
        /// and repeats the lookup on every call. Type.GetMethod returns null when no public method
        /// has that name and throws AmbiguousMatchException when several do. The null case only
        /// surfaces later, in UiBrokerMethodInfo.Invoke.
        /// </summary>
        public IUiBrokerMethodInfo MethodInfoForUiBroker(string methodName)
        {
            var methodInfo = _hubContext.Clients.All.GetType().GetMethod(methodName);
            return new UiBrokerMethodInfo(_hubContext, methodInfo);
        }
    }

    /// <summary>
    /// Binds a looked-up client method to the hub context so Hub can call it without knowing its
    /// signature.
    /// </summary>
    [NoIocRegistrationRequiredAttribute]
    public class UiBrokerMethodInfo : IUiBrokerMethodInfo
    {
        private readonly Microsoft.AspNetCore.SignalR.IHubContext<UiMessageBroker, IUiMessageBroker> _hubContext;
        private readonly System.Reflection.MethodInfo _methodInfo;

        public UiBrokerMethodInfo(Microsoft.AspNetCore.SignalR.IHubContext<UiMessageBroker, IUiMessageBroker> hubContext, System.Reflection.MethodInfo methodInfo)
        {
            _hubContext = hubContext;
            _methodInfo = methodInfo;
        }

        /// <summary>
        /// A null _methodInfo makes this call throw NullReferenceException, which becomes
        /// ResultMethodNotFound. Exceptions thrown inside the invoked method arrive wrapped in
        /// TargetInvocationException and are not caught here. A faulted returned Task surfaces only
        /// when the caller awaits it.
        /// </summary>
        public Task Invoke(IHubMessageData data)
        {
            try
            {
                return (Task)_methodInfo.Invoke(_hubContext.Clients.All, new object[] { data });
            }
            catch (System.NullReferenceException)
            {
                throw new ResultMethodNotFound();
            }
        }

        public Task Invoke()
        {
            try
            {
                // A null argument array works only for a method without parameters; the same
                // NullReferenceException handling applies as in the overload above.
                return (Task)_methodInfo.Invoke(_hubContext.Clients.All, null);
            }
            catch (System.NullReferenceException)
            {
                throw new ResultMethodNotFound();
            }
        }
    }
}
