/*
 * Registers Core services with an Autofac ContainerBuilder. AddCoreRegistrations maps each
 * implementation to its interface, then calls helpers for the sync API service, the database
 * managers and repositories, and the user-agent provider. Registrations marked SingleInstance
 * share one object per container; the rest create a new object on every resolve. The sync API
 * wiring links services by name, so the strings used when registering and when resolving must stay
 * identical.
 */
using Autofac;
using Autofac.Core;
using CoreWCF.Dispatcher;
using Common.Logging;
using Common.Services.AppService;
using Core.API;
using Core.CameraUpload;
using Core.Crypt;
using Core.DB;
using Core.HTTP;
using Core.IPC;
using Core.Logging;
using Core.OAuth;
using Core.Services;
using Core.Sync;
using Core.Utils.EventManagement;

namespace Core.Infrastructure;

public static class CoreIoCConfig
{
    public static void AddCoreRegistrations(ContainerBuilder builder)
    {
        builder.RegisterType<UserKeyManager>().As<IUserKeyManager>().SingleInstance();
        builder.RegisterType<UserKeyPathProvider>().As<IUserKeyPathProvider>();
        builder.RegisterType<ContainerEncryptor>().As<IContainerEncryptor>();
        builder.RegisterType<OverflowFileNameProvider>().As<IOverflowFileNameProvider>();

        builder.RegisterType<SyncPipeEndpointProvider>().As<ISyncPipeEndpointProvider>();
        builder.RegisterType<CameraUploadFolderPathProvider>().As<ICameraUploadFolderPathProvider>();

        // One logger per container; performance and memory logging resolve to Empty
        // implementations.
        builder.RegisterType<NLogLogger>().As<ILogger>().SingleInstance();
        builder.RegisterType<EmptyPerformanceLogger>().As<IPerformanceLogger>().SingleInstance();
        builder.RegisterType<EmptyMemoryLogger>().As<IMemoryLogger>().SingleInstance();

        builder.RegisterType<Core.Services.UriBuilder>().As<IUriBuilder>();
        builder.RegisterType<InternetConnectionService>().As<IInternetConnectionService>().SingleInstance();
        builder.RegisterType<ReconnectionTimer>().As<IReconnectionTimer>();
        builder.RegisterType<OAuthApiTimeoutProvider>().As<IOAuthApiTimeoutProvider>();
        builder.RegisterType<OAuthApiService>().As<IOAuthApiService>().SingleInstance();
        builder.RegisterType<TokenFactory>().As<ITokenFactory>();
        builder.RegisterType<WebExceptionAnalyzer>().As<IWebExceptionAnalyzer>();
        builder.RegisterType<LuidFactory>().As<ILuidFactory>();
        builder.RegisterType<CryptMemberAnalyzer>().As<ICryptMemberAnalyzer>();
        builder.RegisterType<SelectiveSyncHelper>().As<ISelectiveSyncHelper>();
        builder.RegisterType<FileChunker>().As<IFileChunker>();
        builder.RegisterType<SafeIoService>().As<ISafeIoService>().SingleInstance();
        builder.RegisterType<IoService>().As<IIoService>().SingleInstance();
        builder.RegisterType<ServerPathService>().As<IServerPathService>().SingleInstance();
        builder.RegisterType<PathComparisonService>().As<IPathComparisonService>().SingleInstance();
        builder.RegisterType<InternetConnectionTester>().As<IInternetConnectionTester>().SingleInstance();
        builder.RegisterType<TimedApiAvailableCheck>().As<ITimedApiAvailableCheck>().SingleInstance();
        builder.RegisterType<ExplorerAgentService>().As<IExplorerAgentService>().SingleInstance();
        builder.RegisterType<ShellItemService>().As<IShellItemService>().SingleInstance();
        builder.RegisterType<ProxyService>().As<IProxyService>().SingleInstance();
        builder.RegisterType<ProxyInvokeService>().As<IProxyInvokeService>().SingleInstance();
        builder.RegisterType<EventManager>().As<IEventManager>().SingleInstance();
        builder.RegisterType<HashSyncService>().As<IHashSyncService>().SingleInstance();
        // Registered as CoreWCF's IErrorHandler, so one shared instance serves wherever that
        // interface is resolved.
        builder.RegisterType<GlobalResponseErrorHandler>().As<IErrorHandler>().SingleInstance();
        builder.RegisterType<WcfPipeConnectionErrorHandler>().As<IWcfPipeConnectionErrorHandler>().SingleInstance();

        builder.RegisterType<DefaultChunkSizeProvider>().As<IChunkSizeProvider>();
        builder.RegisterType<HttpConfigurator>().As<IHttpConfigurator>();

        builder.RegisterType<FolderLocker>().As<IFolderLocker>();
        builder.RegisterType<FolderLockManager>().As<IFolderLockManager>().SingleInstance();
        builder.RegisterType<FileSystemEntryAnalyzer>().As<IFileSystemEntryAnalyzer>();

        // Each resolve of ISyncFolder yields a new FenbeNixFolder.
        builder.RegisterType<FenbeNixFolder>().As<ISyncFolder>();
        builder.RegisterType<MultifolderMarkerRequest>().As<IMultifolderMarkerRequest>();
        builder.RegisterType<LocalContainerIni>().As<ILocalContainerIni>();
        builder.RegisterType<GetPrivateProfileStringWrapper>().As<IGetPrivateProfileString>();

        // Each helper registers services not registered above, so the order of these three calls
        // does not change which implementation is resolved.
        AddApiServiceRegistrationForSync(builder);
        AddDbRegistrations(builder);
        AddUserAgentProviderRegistrations(builder);
    }

    private static void AddApiServiceRegistrationForSync(ContainerBuilder builder)
    {
        // Registered only by name, so it can be resolved as the named service but not as a plain
        // IAccessTokenProvider.
        builder
            .RegisterType<SyncAccessTokenProvider>()
            .Named<IAccessTokenProvider>("syncAccessTokenProvider");

        // One singleton is exposed both as the named IBaseApiService and as the unnamed
        // IApiService, and its IAccessTokenProvider constructor parameter is filled from the named
        // sync provider.
        builder
            .RegisterType<ApiService>()
            .Named<IBaseApiService>("syncApiService")
            .As<IApiService>()
            .WithParameter(ResolvedParameter.ForNamed<IAccessTokenProvider>("syncAccessTokenProvider"))
            .SingleInstance();

        // Receives that same singleton through its name; not SingleInstance, so each resolve
        // creates a new DirInfoProvider around the shared service.
        builder
            .RegisterType<DirInfoProvider>()
            .As<ISyncDirInfoProvider>()
            .WithParameter(ResolvedParameter.ForNamed<IBaseApiService>("syncApiService"));

        builder.RegisterType<ApiServiceConfig>().As<IApiServiceConfig>();
        builder.RegisterType<ApiServiceMethodExecutor>().As<IApiServiceMethodExecutor>();
    }

    private static void AddDbRegistrations(ContainerBuilder builder)
    {
        builder.RegisterType<SyncDbContext>().As<ISyncDbContext>().SingleInstance();
        builder.RegisterType<SyncDbLockerService>().As<ISyncDbLockerService>().SingleInstance();
        // Each connection manager is a singleton, so all consumers share its one cached
        // connection; the per-user managers compute their path only when that connection is
        // opened.
        builder.RegisterType<SyncDbConnectionManager>().As<ISyncDbConnectionManager>().SingleInstance();
        builder.RegisterType<UserDbConnectionManager>().As<IUserDbConnectionManager>().SingleInstance();
        builder.RegisterType<NotificationDbConnectionManager>().As<INotificationDbConnectionManager>().SingleInstance();
        builder.RegisterType<LocalSnapshotRepository>().As<ILocalSnapshotRepository>().SingleInstance();
        builder.RegisterType<CloudSnapshotRepository>().As<ICloudSnapshotRepository>().SingleInstance();
        builder.RegisterType<UserRepository>().As<IUserRepository>().SingleInstance();
        builder.RegisterType<SubscriptionRepository>().As<ISubscriptionRepository>().SingleInstance();
        builder.RegisterType<MarketingMessageRepository>().As<IMarketingMessageRepository>().SingleInstance();
        builder.RegisterType<CryptContainerRepository>().As<ICryptContainerRepository>().SingleInstance();
    }

    private static void AddUserAgentProviderRegistrations(ContainerBuilder builder)
    {
        // One user-agent provider is shared by everything resolved from the container.
        builder.RegisterType<UserAgentProvider>().As<IUserAgentProvider>().SingleInstance();
    }
}
