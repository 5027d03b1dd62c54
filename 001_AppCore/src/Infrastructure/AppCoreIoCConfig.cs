/*
 * Builds the application's Autofac container by recording type-to-service registrations on a
 * ContainerBuilder. Little is constructed here: only the AutoMapper mapper, the six calendar and
 * contact mapper instances, and the scan of loaded assemblies for hub actions.
 * AddAppCoreRegistrations is the entry point. It pulls in the SQLite and Crypt assembly
 * registrations, registers general services, and then calls one private helper per feature area,
 * some of which call further helpers. A registration marked SingleInstance yields one shared
 * object per container; every other registration yields a new object for each resolve. When a
 * service is registered more than once, Autofac resolves the last registration by default, so call
 * order matters.
 */
using System;
using System.Linq;
using System.Reflection;
using App.Core.App;
using App.Core.BackupAndRestore;
using App.Core.BackupAndRestore.ErrorHandling;
using App.Core.BackupAndRestore.ContactsDeserializer;
using App.Core.BackupAndRestore.ContactsDeserializer.Android.V0;
using App.Core.BackupAndRestore.ContactsDeserializer.IOS.V0;
using App.Core.BackupAndRestore.Downloading;
using App.Core.BackupAndRestore.ICal.Generator;
using App.Core.BackupAndRestore.ICal.Unparser;
using App.Core.BackupAndRestore.InternetMessageFormatWriter;
using App.Core.BackupAndRestore.RestoreSetup;
using App.Core.BackupAndRestore.StateMachine;
using App.Core.BackupAndRestore.StateMachine.States;
using App.Core.BackupAndRestore.Upload;
using App.Core.BackupAndRestore.VCard.Generator;
using App.Core.BackupAndRestore.VCard.Unparser;
using App.Core.CameraUpload;
using App.Core.CameraUpload.Settings;
using App.Core.CameraUpload.Settings.SettingsPersister;
using App.Core.CrossAppIPC;
using App.Core.Crypt;
using App.Core.Crypt.TreeView;
using App.Core.Crypt.UserKeyController;
using App.Core.Crypt.UserKeyFixer;
using App.Core.ErrorReport;
using App.Core.DeleteDb;
using App.Core.HubCommunication.Backup;
using App.Core.HubCommunication.Crypt;
using App.Core.HubCommunication.LifetimeManagement;
using App.Core.HubCommunication.LifetimeManagement.ProcessManagement;
using App.Core.HubCommunication.Login;
using App.Core.HubCommunication.OnBoarding;
using App.Core.HubCommunication.SignalRBoilerplate;
using App.Core.HubCommunication.Storage;
using App.Core.IPC;
using App.Core.QRCode;
using App.Core.SelectiveSync;
using App.Core.SyncProcessManagement;
using App.Core.HubCommunication;
using App.Core.Helper;
using App.Core.HubCommunication.Security;
using App.Core.WebDav.StateMachine.States;
using AutoMapper;
using Autofac;
using AutoMapperIMapper = AutoMapper.IMapper;
using App.Core.Adapter;
using App.Core.Adapter.SetCurrentProcessExplicitAppUserModelID;
using App.Core.BackupAndRestore.CalendarDeserializer;
using App.Core.BackupAndRestore.CalendarDeserializer.Android.V0;
using App.Core.BackupAndRestore.CalendarDeserializer.IOS.V0;
using App.Core.Crypt.MissingUserKeyNotificator;
using App.Core.HubCommunication.AutomaticHubActionRegistration;
using App.Core.HubCommunication.Consent;
using App.Core.HubCommunication.LifetimeManagement.UiProcessChecker;
using App.Core.HubCommunication.Shares;
using App.Core.HubCommunication.Synchronization;
using App.Core.HubCommunication.Synchronization.FileTree;
using App.Core.HubCommunication.Synchronization.FileTree.SyncSpaceCalculation;
using App.Core.HubCommunication.Synchronization.SubscriptionExtractor;
using App.Core.Notifications;
using App.Core.Services;
using App.Core.Services.ContainerDeletionService;
using App.Core.Services.MoveStrategies;
using App.Core.Services.TeamFolderSyncSetupErrorRepository;
using App.Core.Utils.HardDriveManager;
using App.Core.WebDav.Configuration;
using App.Core.WebDav.Configuration.WebDavConnectionStrategy;
using App.Core.WebDav.StateMachine;
using Windows.Common.Adapter;
using Windows.Common.Adapter.ConnectionFailureMessage;
using Windows.Common.Adapter.Clipboard;
using Windows.Common.Adapter.ThreadExceptionMessageBox;
using Common.CameraUpload;
using WpdNet.Lib.Misc;
using WpdNet.Lib.Services;
using Crypt.Infrastructure;
using SQLite.Infrastructure;
using WindowsMessageBox = Windows.Common.Adapter.MessageBoxDecoratorAdapter;
using ApplicationAdapter = Windows.Common.Adapter.ApplicationAdapter;
using ApplicationContextAdapter = Windows.Common.Adapter.ApplicationContextAdapter;
using Core.Logging;
using Core.DB;
using Common.Adapter;
using Common.Lifecycle;
using Core.API;
using Core.IPC;
using Core.Services;

namespace App.Core.Infrastructure {
    /// <summary>
    /// Keeps no state of its own. Every method only adds registrations to the builder passed in, so
    /// calling a method twice on the same builder adds every registration it makes a second time.
    /// </summary>
    public static class AppCoreIoCConfig {
        /// <summary>
        /// Records registrations only, and nothing listed here is checked yet. Autofac builds
        /// components and looks up their constructor dependencies when they are resolved after
        /// Build, so a dependency with no registration fails at that first resolve, not during this
        /// call. Lifetimes come from the registration, not from the type: omitting SingleInstance
        /// means a new object per resolve.
        /// </summary>
        public static void AddAppCoreRegistrations(ContainerBuilder builder) {

            // These come from the SQLite and Crypt infrastructure assemblies. They are not the
            // private AddCryptRegistrations in this class, which runs separately further down.
            SQLiteIoCConfig.AddSQLiteRegistrations(builder);
            CryptIoCConfig.AddCryptRegistrations(builder);

            // The app, its session and its event listener are built fresh for each resolve. Two
            // consumers of ISyncClientApp therefore receive two different objects. The mutex on
            // the next line is shared, so every holder of ISyncClientAppMutex gets the same
            // object.
            builder.RegisterType<SyncClientApp>().As<ISyncClientApp>();
            builder.RegisterType<SyncClientAppSession>().As<ISyncClientAppSession>();
            builder.RegisterType<SyncClientAppEventListener>().As<ISyncClientAppEventListener>();
            builder.RegisterType<SyncClientAppMutex>().As<ISyncClientAppMutex>().SingleInstance();

            // A SingleInstance component keeps the dependencies it received at its first resolve
            // for the whole life of the container. If a shared service like this one takes a
            // per-resolve dependency, that one dependency object stays pinned inside it.
            builder.RegisterType<AppHelperService>().As<IAppHelperService>().SingleInstance();

            builder.RegisterType<AppStrategyFactory>().As<IAppStrategyFactory>();

            // Per resolve, like the other marketing-message types registered further down (parser,
            // service, filter), so none of them shares an object with another consumer through the
            // container.
            builder.RegisterType<MarketingMessageGetterService>().As<IMarketingMessageGetterService>();

            // A mix of lifetimes: PathAdjuster, the session setup and teardown services,
            // Authenticator and JsonSerializationService are per resolve. The shortcut,
            // email-validation, weight, infrastructure, user-from-database and culture services
            // below are one per container. UserFromApiService at the end is per resolve again.
            builder.RegisterType<PathAdjuster>().As<IPathAdjuster>();
            builder.RegisterType<SessionSetupService>().As<ISessionSetupService>();
            builder.RegisterType<SessionTearDownService>().As<ISessionTearDownService>();
            builder.RegisterType<Authenticator>().As<IAuthenticator>();
            builder.RegisterType<AutoStartShortcutService>().As<IAutoStartShortcutService>().SingleInstance();
            builder.RegisterType<JsonSerializationService>().As<IJsonSerializationService>();
            builder.RegisterType<EmailValidationService>().As<IEmailValidationService>().SingleInstance();
            builder.RegisterType<FsWeightService>().As<IFsWeightService>().SingleInstance();
            builder.RegisterType<AppInfrastructureService>().As<IAppInfrastructureService>().SingleInstance();
            builder.RegisterType<UserFromDatabaseService>().As<IUserFromDatabaseService>().SingleInstance();
            builder.RegisterType<CultureService>().As<ICultureService>().SingleInstance();
            builder.RegisterType<UserFromApiService>().As<IUserFromApiService>();

            // The user request and user-initialize strategy provider and factory are per resolve.
            // A factory or provider that asks for one of these through its constructor receives a
            // new object each time it is itself built.
            builder.RegisterType<UserApiRequest>().As<IUserApiRequest>();
            builder.RegisterType<UserInitializeStrategyProvider>().As<IUserInitializeStrategyProvider>();
            builder.RegisterType<UserInitializeStrategyFactory>().As<IUserInitializeStrategyFactory>();
            builder.RegisterType<AppSafetyNameService>().As<IAppSafetyNameService>();

            // Among the folder-move types only MoveSyncFolderService is shared. The renamer, the
            // error notification and the strategy selector are created anew each time they are
            // resolved.
            builder.RegisterType<AliasFolderRenamer>().As<IAliasFolderRenamer>();
            builder.RegisterType<MoveSyncFolderService>().As<IMoveSyncFolderService>().SingleInstance();
            builder.RegisterType<SyncFolderMoverErrorNotification>().As<ISyncFolderMoverErrorNotification>();


            builder.RegisterType<SyncFolderMoveStrategySelector>().As<ISyncFolderMoveStrategySelector>();

            // The worker and its controller are both per resolve. A controller resolved twice does
            // not reach the same worker through this registration.
            builder.RegisterType<RefreshSharesWorker>().As<IRefreshSharesWorker>();
            builder.RegisterType<RefreshSharesWorkerController>().As<IRefreshSharesWorkerController>();

            // CopyToSyncFolderService is shared, while the folder size calculator and the drive
            // letter fetcher are built per resolve.
            builder.RegisterType<CopyToSyncFolderService>().As<ICopyToSyncFolderService>().SingleInstance();
            builder.RegisterType<FolderSizeCalculator>().As<IFolderSizeCalculator>();
            builder.RegisterType<FreeDriveLetterFetcher>().As<IFreeDriveLetterFetcher>();

            // Of the team-folder sync types only TeamFolderSyncStateMachine is SingleInstance. The
            // handler, the two transactions, the service, the controller and the structure
            // creation are per resolve, so each of them is new while they all meet the same state
            // machine object.
            builder.RegisterType<InitialSyncHandler>().As<IInitialSyncHandler>();
            builder.RegisterType<SyncDbToEnabledTeamFolderSyncTransaction>().As<ISyncDbToEnabledTeamFolderSyncTransaction>();
            builder.RegisterType<SyncDbToDisabledTeamFolderSyncTransaction>().As<ISyncDbToDisabledTeamFolderSyncTransaction>();
            builder.RegisterType<TeamFolderSyncService>().As<ITeamFolderSyncService>();
            builder.RegisterType<TeamFolderSyncController>().As<ITeamFolderSyncController>();
            builder.RegisterType<TeamFolderStructureCreation>().As<ITeamFolderStructureCreation>();
            builder.RegisterType<TeamFolderSyncStateMachine>().As<ITeamFolderSyncStateMachine>().SingleInstance();

            // One registration exposed under two services. Resolving IRootFolderMetaDataService or
            // IAliasRoot both build RootFolderMetaDataService, but without SingleInstance each
            // resolve creates its own instance. The global:: prefix starts the lookup at the root
            // namespace, because inside App.Core.Infrastructure a bare Core would bind to
            // App.Core.
            builder.RegisterType<RootFolderMetaDataService>().As<IRootFolderMetaDataService>().As<global::Core.DB.IAliasRoot>();
            builder.RegisterType<SyncFolderMover>().As<ISyncFolderMover>();
            builder.RegisterType<MoveToTemp>().As<IMoveToTemp>();
            // These registrations have no As clause, so the two structure types are available only
            // under their own class names. Resolving an interface they implement does not reach
            // them through these lines.
            builder.RegisterType<ToEnabledTeamFolderSyncStructure>();
            builder.RegisterType<ToDisableTeamFolderSyncStructure>();

            // The reset type is per resolve, while ShareService on the next line is one per
            // container.
            builder.RegisterType<FactoryResetForCurrentUser>().As<IFactoryResetForCurrentUser>();
            builder.RegisterType<ShareService>().As<IShareService>().SingleInstance();

            // Share create/update, share sending and consent managers are per resolve;
            // HardDriveManager is shared.
            builder.RegisterType<ShareCreateOrUpdateService>().As<IShareCreateOrUpdateService>();
            builder.RegisterType<SendShareManager>().As<ISendShareManager>();
            builder.RegisterType<ConsentManager>().As<IConsentManager>();
            builder.RegisterType<HardDriveManager>().As<IHardDriveManager>().SingleInstance();
            // SessionState, Session and SessionInitializationFlowState are each one per container,
            // so every consumer of ISessionState, ISession or ISessionInitializationFlowState
            // works with the same object for that interface.
            builder.RegisterType<SessionState>().As<ISessionState>().SingleInstance();
            builder.RegisterType<Session>().As<ISession>().SingleInstance();
            builder.RegisterType<SessionInitializationFlowState>().As<ISessionInitializationFlowState>().SingleInstance();

            // Per resolve; each consumer gets a separate storage service object.
            builder.RegisterType<OfficeCloudStorageService>().As<IOfficeCloudStorageService>();

            // Per resolve, so two resolves of IShellExtWcfHostManager yield two managers.
            builder.RegisterType<ShellExtWcfHostManager>().As<IShellExtWcfHostManager>();

            builder.RegisterType<WebApplicationHostFactoryFactory>().As<IWebApplicationHostFactory>();

            // The conversion service, the password validator and ContainerDeletionService are per
            // resolve. PasswordValidator is exposed as IPasswordValidation, so that is the name
            // consumers must ask for.
            builder.RegisterType<ContainerDeletionInfoConversionService>().As<IContainerDeletionInfoConversionService>();
            builder.RegisterType<PasswordValidator>().As<IPasswordValidation>();
            builder.RegisterType<ContainerDeletionService>().As<IContainerDeletionService>();
            // SyncErrorNotificationService, UiContext, ShellExtensionsService and
            // ShellDisplayControllerFactory are one per container.
            builder.RegisterType<SyncErrorNotificationService>().As<ISyncErrorNotificationService>().SingleInstance();
            builder.RegisterType<UiContext>().As<IUiContext>().SingleInstance();
            builder.RegisterType<ShellExtensionsService>().As<IShellExtensionsService>().SingleInstance();
            builder.RegisterType<ShellDisplayControllerFactory>().As<IShellDisplayControllerFactory>().SingleInstance();

            builder.RegisterType<FswSyncFolderService>().As<ISyncFolderService>().SingleInstance();
            builder.RegisterType<FswSyncFolderService>().As<ISyncFolderService>().SingleInstance();
            // TeamfolderFeatureSyncFolderService is a separate singleton from the
            // ISyncFolderService one, so these two services are answered by different objects. The
            // validator is per resolve and the icon service is shared.
            builder.RegisterType<TeamfolderFeatureSyncFolderService>().As<ITeamfolderFeatureSyncFolderService>().SingleInstance();
            builder.RegisterType<SyncFolderValidator>().As<ISyncFolderValidator>();
            builder.RegisterType<SyncFolderIconService>().As<ISyncFolderIconService>().SingleInstance();

            // The tree view helper is shared; the key decryptor and subscription updater are
            // created per resolve.
            builder.RegisterType<TreeViewHelperService>().As<ITreeViewHelperService>().SingleInstance();
            builder.RegisterType<TreeContentKeyDecryptor>().As<ITreeContentKeyDecryptor>();
            builder.RegisterType<SubscriptionUpdater>().As<ISubscriptionUpdater>();

            // The app-to-sync communicator, the request handler, the host and the client are all
            // one per container. SyncToAppRequestHandler is registered under the contract
            // interface ISyncToAppCommunicationContract, so anything resolving that contract
            // receives this single handler object.
            builder.RegisterType<AppToSyncCommunicator>().As<IAppToSyncCommunicator>().SingleInstance();
            builder.RegisterType<SyncToAppRequestHandler>().As<ISyncToAppCommunicationContract>().SingleInstance();
            builder.RegisterType<SyncToAppCommunicationHost>().As<ISyncToAppCommunicationHost>().SingleInstance();
            builder.RegisterType<AppToSyncCommunicationClient>().As<IAppToSyncCommunicationClient>().SingleInstance();
            // The failure handler and the connection failure message are per resolve, unlike the
            // IPC endpoints above.
            builder.RegisterType<IpcFailureHandler>().As<IIpcFailureHandler>();
            builder.RegisterType<ConnectionFailureMessage>().As<IConnectionFailureMessage>();

            // The marketing-message parser, service and filter are each new per resolve, as is
            // WshShellFactory.
            builder.RegisterType<MarketingMessageParserService>().As<IMarketingMessageParserService>();
            builder.RegisterType<MarketingMessageService>().As<IMarketingMessageService>();
            builder.RegisterType<MarketingMessageFilter>().As<IMarketingMessageFilter>();
            builder.RegisterType<WshShellFactory>().As<IWshShellFactory>();

            // UpdateStarter, UpdateWorker and UpdateWorkerConfig are one per container each, so
            // every consumer of any of these three interfaces shares one object for it.
            builder.RegisterType<UpdateStarter>().As<IUpdateStarter>().SingleInstance();
            builder.RegisterType<UpdateWorker>().As<IUpdateWorker>().SingleInstance();
            builder.RegisterType<UpdateWorkerConfig>().As<IUpdateWorkerConfig>().SingleInstance();

            // Per resolve; each consumer gets its own encoder.
            builder.RegisterType<QrCodeEncoder>().As<IQrCodeEncoder>();

            builder.RegisterType<PathValidationRuleFactory>().As<IPathValidationRuleFactory>();

            // The credential corruption handler, its notificator and the corrupt-data deleter are
            // all per resolve.
            builder.RegisterType<AppCredentialCorruptionHandler>().As<IAppCredentialCorruptionHandler>();
            builder.RegisterType<AppCredentialCorruptionNotificator>().As<IAppCredentialCorruptionNotificator>();
            builder.RegisterType<CorruptDataDeleter>().As<ICorruptDataDeleter>();

            // The quota notificator and provider are per resolve, so neither keeps an object
            // shared with other consumers through the container.
            builder.RegisterType<QuotaThresholdNotificator>().As<IQuotaThresholdNotificator>();
            builder.RegisterType<QuotaThresholdProvider>().As<IQuotaThresholdProvider>();

            // Per resolve: each resolve of ILoggerConfig builds a new LoggerConfig.
            builder.RegisterType<LoggerConfig>().As<ILoggerConfig>();

            builder.RegisterType<ApiServiceEventManager>().As<IApiServiceEventManager>();

            // The using aliases at the top bind ApplicationAdapter, ApplicationContextAdapter and
            // WindowsMessageBox to Windows.Common.Adapter types. Through the WindowsMessageBox
            // alias, IMessageBox resolves to MessageBoxDecoratorAdapter. All six adapters here are
            // per resolve.
            builder.RegisterType<ApplicationAdapter>().As<IApplication>();
            builder.RegisterType<ApplicationContextAdapter>().As<IApplicationContext>();
            builder.RegisterType<ThreadExceptionMessageBox>().As<IThreadExceptionMessageBox>();
            builder.RegisterType<WindowsMessageBox>().As<IMessageBox>();
            builder.RegisterType<ClipboardAdapter>().As<IClipboard>();
            builder.RegisterType<FileSystemAdapter>().As<IFileSystem>();

            // Shared, so all consumers see one recovery handler.
            builder.RegisterType<WcfPipeRecoveryHandler>().As<IWcfPipeRecoveryHandler>().SingleInstance();

            // Per resolve.
            builder.RegisterType<SetCurrentProcessExplicitAppUserModelIDAdapter>().As<ISetCurrentProcessExplicitAppUserModelID>();

            builder.RegisterType<DownloadsFolderService>().As<IDownloadsFolderService>();

            // The feature helpers run in this order. AddBackupAndRestoreRegistrations also adds
            // the backup state machine, AddCameraUploadRegistrations adds the WpdNet types,
            // AddWebDavRegistrations adds the WebDav state machine and AddHubCommunication adds
            // the UX process factories.
            AddBackupAndRestoreRegistrations(builder);
            AddSyncTemplateRegistrations(builder);
            AddCameraUploadRegistrations(builder);
            AddUpdaterRegistrations(builder);
            AddWebDavRegistrations(builder);
            AddCryptRegistrations(builder);
            // Runs AutoMapperConfig.Initialize immediately. Any exception it throws therefore
            // surfaces during AddAppCoreRegistrations, before the container is built.
            AddAutoMapperRegistrations(builder);
            AddCrossRestoreRegistrations(builder);
            AddErrorReporting(builder);
            AddDeleteDb(builder);
            AddSyncProcessManagement(builder);
            // The hub action scan inside this call sees only the assemblies loaded at the moment
            // it runs.
            AddHubCommunication(builder);
            AddSelectiveSync(builder);
            AddUiNotifications(builder);
            AddCrossAppIpc(builder);
        }

        /// <summary>
        /// Public, so a container setup can register just the WebDav state machine.
        /// AddWebDavRegistrations already calls it, so calling both on one builder adds each
        /// registration twice. The context is one per container, so the resolver and every state
        /// that depends on IWebDavStateContext share it.
        /// </summary>
        public static void AddWebDavStateMachineRegistrations(ContainerBuilder builder) {
            builder.RegisterType<WebDavStateContext>().As<IWebDavStateContext>().SingleInstance();
            // Both the WebDav and the BackupAndRestore StateMachine namespaces are imported, and
            // each declares StateResolver, IStateResolver and IState. The full global:: names
            // decide which one each registration uses.
            builder.RegisterType<global::App.Core.WebDav.StateMachine.StateResolver>().As<global::App.Core.WebDav.StateMachine.IStateResolver>();
            // A keyed state is reachable only by its key, through ResolveKeyed or an IIndex
            // lookup, not by resolving IState plainly. A WebDavStates value with no line here
            // cannot be resolved. Each keyed resolve builds a fresh state; for example, asking for
            // WebDavStates.IsOffline twice yields two IsOffline objects, while both share the
            // single context.
            builder.RegisterType<global::App.Core.WebDav.StateMachine.States.FeatureNotAvailable>().Keyed<global::App.Core.WebDav.StateMachine.IState>(global::App.Core.WebDav.StateMachine.WebDavStates.FeatureNotAvailable);
            builder.RegisterType<global::App.Core.WebDav.StateMachine.States.FeatureDisabled>().Keyed<global::App.Core.WebDav.StateMachine.IState>(global::App.Core.WebDav.StateMachine.WebDavStates.FeatureDisabled);
            builder.RegisterType<global::App.Core.WebDav.StateMachine.States.Configured>().Keyed<global::App.Core.WebDav.StateMachine.IState>(global::App.Core.WebDav.StateMachine.WebDavStates.Configured);
            builder.RegisterType<global::App.Core.WebDav.StateMachine.States.NotConfigured>().Keyed<global::App.Core.WebDav.StateMachine.IState>(global::App.Core.WebDav.StateMachine.WebDavStates.NotConfigured);
            builder.RegisterType<global::App.Core.WebDav.StateMachine.States.IsOffline>().Keyed<global::App.Core.WebDav.StateMachine.IState>(global::App.Core.WebDav.StateMachine.WebDavStates.IsOffline);
        }

        /// <summary>
        /// Registers the string builder factory, the Internet message format writer parts and the
        /// vCard chain, all per resolve.
        /// </summary>
        private static void AddCrossRestoreRegistrations(ContainerBuilder builder) {
            builder.RegisterType<StringBuilderFactory>().As<IStringBuilderFactory>();

            // The lexical token provider, the logical line folder and the writer factory are each
            // new per resolve.
            builder.RegisterType<InternetMessageFormatLexicalTokenProvider>().As<IInternetMessageFormatLexicalTokenProvider>();
            builder.RegisterType<InternetMessageFormatLogicalLineFolder>().As<IInternetMessageFormatLogicalLineFolder>();
            builder.RegisterType<InternetMessageFormatWriterFactory>().As<IInternetMessageFormatWriterFactory>();

            // The vCard context factory, parse tree factory, listener and unparser, plus the
            // generator below, are all per resolve. None of them keeps an object across resolves
            // through the container.
            builder.RegisterType<VCardContextFactory>().As<IVCardContextFactory>();
            builder.RegisterType<VCardParseTreeFactory>().As<IVCardParseTreeFactory>();
            builder.RegisterType<VCardUnparserListener>().As<IVCardUnparserListener>();
            builder.RegisterType<VCardUnparser>().As<IVCardUnparser>();

            builder.RegisterType<VCardGenerator>().As<IVCardGenerator>();

        }
        /// <summary>
        /// Builds the mapper once, now, and registers that object with RegisterInstance, so every
        /// resolve of AutoMapper.IMapper returns this same instance and the container never creates
        /// another. The AutoMapperIMapper alias pins the AutoMapper interface among the imported
        /// namespaces.
        /// </summary>
        private static void AddAutoMapperRegistrations(ContainerBuilder builder) {
            var mapper = AutoMapperConfig.Initialize();
            builder.RegisterInstance(mapper).As<AutoMapperIMapper>();
        }

        /// <summary>
        /// Backup and restore registrations. Most of the executing parts are SingleInstance, while
        /// readers, builders and helpers are per resolve. The method ends by adding the backup
        /// state machine.
        /// </summary>
        private static void AddBackupAndRestoreRegistrations(ContainerBuilder builder) {
            builder.RegisterType<BackupWorker>().As<IBackupWorker>();
            builder.RegisterType<BackupFeatureToggle>().As<IBackupFeatureToggle>();
            builder.RegisterType<RestoreWorker>().As<IRestoreWorker>();

            // The missed-backup checker and the automatic scheduler are one per container each, so
            // every consumer shares one scheduler object.
            builder.RegisterType<MissedBackupChecker>().As<IMissedBackupChecker>().SingleInstance();
            builder.RegisterType<AutomaticBackupScheduler>().As<IAutomaticBackupScheduler>().SingleInstance();

            // The chain from fingerprint and MD5 calculation through snapshots, enumeration,
            // comparison, the executors, remote creation and deletion, path mapping and settings
            // JSON is all SingleInstance. Each of these keeps whatever dependencies it received at
            // first resolve.
            builder.RegisterType<FingerprintCalculator>().As<IFingerprintCalculator>().SingleInstance();
            builder.RegisterType<Md5Calculator>().As<IMd5Calculator>().SingleInstance();
            builder.RegisterType<LocalSnapshotCreator>().As<ILocalSnapshotCreator>().SingleInstance();
            builder.RegisterType<FileSystemEnumerator>().As<IFileSystemEnumerator>().SingleInstance();
            builder.RegisterType<LocalToRemoteComparer>().As<ILocalToRemoteComparer>().SingleInstance();
            builder.RegisterType<BackupExecutor>().As<IBackupExecutor>().SingleInstance();
            builder.RegisterType<RestoreExecutor>().As<IRestoreExecutor>().SingleInstance();
            builder.RegisterType<BackupItemExecutor>().As<IBackupItemExecutor>().SingleInstance();
            builder.RegisterType<DefaultRemoteCreator>().As<IRemoteCreator>().SingleInstance();
            builder.RegisterType<DefaultRemoteDeletor>().As<IRemoteDeletor>().SingleInstance();
            builder.RegisterType<DefaultPathMapper>().As<IPathMapper>().SingleInstance();
            builder.RegisterType<BackupSettingsJson>().As<IBackupSettingsJson>().SingleInstance();
            builder.RegisterType<BackupSettingsJsonPathProvider>().As<IBackupSettingsJsonPathProvider>().SingleInstance();

            // RemoteSnapshotCreator and RemoteEnd are built per resolve, while RemoteFilesJson and
            // RemoteBackupJson are shared. As a result, all consumers see one object for each JSON
            // service; JsonUploader is per resolve.
            builder.RegisterType<RemoteSnapshotCreator>().As<IRemoteSnapshotCreator>();
            builder.RegisterType<RemoteEnd>().As<IRemoteEnd>();
            builder.RegisterType<RemoteFilesJson>().As<IRemoteFilesJson>().SingleInstance();
            builder.RegisterType<RemoteBackupJson>().As<IRemoteBackupJson>().SingleInstance();
            builder.RegisterType<JsonUploader>().As<IJsonUploader>();

            ////Downloading
            builder.RegisterType<StringDownloader>().As<IStringDownloader>();
            // The JSON and model downloaders are per resolve, like the string downloader on the
            // line above them.
            builder.RegisterType<JsonDownloader>().As<IJsonDownloader>();
            builder.RegisterType<ModelDownloader>().As<IModelDownloader>();

            // The remote path provider is shared.
            builder.RegisterType<BackupRemotePathProvider>().As<IBackupRemotePathProvider>().SingleInstance();

            // The registry-based storage answers IIdentityStorage and is built per resolve.
            builder.RegisterType<RegistryIdentityStorage>().As<IIdentityStorage>();

            // One error controller per container, shared by every backup and restore consumer of
            // IErrorController.
            builder.RegisterType<ErrorController>().As<IErrorController>().SingleInstance();

            // The settings validator is shared.
            builder.RegisterType<BackupSettingsValidator>().As<IBackupSettingsValidator>().SingleInstance();

            // BackupProgress and RestoreProgress are one object each, so the code that updates
            // progress and the code that reads it work on the same instance.
            builder.RegisterType<BackupProgress>().As<IBackupProgress>().SingleInstance();
            builder.RegisterType<RestoreProgress>().As<IRestoreProgress>().SingleInstance();

            // The root path collector is shared; the selected paths extractor is per resolve.
            builder.RegisterType<RootPathCollector>().As<IRootPathCollector>().SingleInstance();
            builder.RegisterType<SelectedPathsExtractor>().As<ISelectedPathsExtractor>();

            // The config mapper and the existing-backup explorer are per resolve.
            builder.RegisterType<BackupConfigMapper>().As<IBackupConfigMapper>();
            builder.RegisterType<ExistingBackupExplorer>().As<IExistingBackupExplorer>();

            // The restore item list creator and item factory are per resolve.
            builder.RegisterType<RestoreItemListCreator>().As<IRestoreItemListCreator>();
            builder.RegisterType<RestoreItemFactory>().As<IRestoreItemFactory>();

            builder.RegisterType<RestorePreparator>().As<IRestorePreparator>();
            
            // Shared, so restore settings written through ICurrentRestoreSettings by one consumer
            // are what every other consumer reads. The name formatter below is per resolve.
            builder.RegisterType<CurrentRestoreSettings>().As<ICurrentRestoreSettings>().SingleInstance();
            builder.RegisterType<RestoreNameFormatter>().As<IRestoreNameFormatter>();

            // The storage space tester, the JSON patching helper and the remote directory checker
            // are per resolve.
            builder.RegisterType<StorageSpaceTester>().As<IStorageSpaceTester>();
            builder.RegisterType<FilesJsonPatchingHelper>().As<IFilesJsonPatchingHelper>();

            builder.RegisterType<RemoteDirectoryChecker>().As<IRemoteDirectoryChecker>();

            // The download and upload services and their progress objects are one per container.
            // ActiveUploadRepository is per resolve while ActiveUploadManager is shared.
            builder.RegisterType<RestoreDownloadProgress>().As<IRestoreDownloadProgress>().SingleInstance();
            builder.RegisterType<RestoreDownloadService>().As<IRestoreDownloadService>().SingleInstance();

            builder.RegisterType<BackupUploadService>().As<IBackupUploadService>().SingleInstance();
            builder.RegisterType<BackupUploadProgress>().As<IBackupUploadProgress>().SingleInstance();
            builder.RegisterType<ActiveUploadRepository>().As<IActiveUploadRepository>();
            builder.RegisterType<ActiveUploadManager>().As<IActiveUploadManager>().SingleInstance();

            // FileSystemEnumerationFilter is exposed as IBaRFileSystemEnumerationFilter, and the
            // deserializer factory, setup helper, strategy factory and downloader are per resolve.
            builder.RegisterType<FileSystemEnumerationFilter>().As<IBaRFileSystemEnumerationFilter>();
            builder.RegisterType<ContactsDeserializerFacotry>().As<IContactsDeserializerFacotry>();
            builder.RegisterType<RestoreSetupHelper>().As<IRestoreSetupHelper>();
            builder.RegisterType<RestoreStrategyFactory>().As<IRestoreStrategyFactory>();
            builder.RegisterType<RestoreFileDownloader>().As<IRestoreFileDownloader>();
            // These four restore types have no As clause, so only code that asks for the concrete
            // class can get them, each time as a new object.
            builder.RegisterType<RestoreFile>();
            builder.RegisterType<RestoreDirectory>();
            builder.RegisterType<RestoreCalendars>();
            builder.RegisterType<RestoreContacts>();
            // The property name provider and the list provider strategy factory are per resolve.
            builder.RegisterType<VCardPropertyNameProvider>().As<IVCardPropertyNameProvider>();
            builder.RegisterType<RestoreItemListProviderStrategyFactory>().As<IRestoreItemListProviderStrategyFactory>();
            // The Android and iOS list providers are registered under their own class names only,
            // each built new per resolve.
            builder.RegisterType<AndroidRestoreItemListProvider>();
            builder.RegisterType<IosRestoreItemListProvider>();
            // The list provider helper and restore path provider are per resolve.
            builder.RegisterType<RestoreItemListProviderHelper>().As<IRestoreItemListProviderHelper>();
            builder.RegisterType<RestorePathProvider>().As<IRestorePathProvider>();

            // The contact file name helper and filename counter are per resolve, so a counter
            // resolved twice starts from a new object.
            builder.RegisterType<ContactFileNameHelper>().As<IContactFileNameHelper>();
            builder.RegisterType<ContactFilenameCounter>().As<IContactFilenameCounter>();

            // Each Create() runs once, during this call, and the resulting object is registered.
            // Every resolve of that mapper interface then returns the same object; any exception
            // from a Create() surfaces here.
            builder.RegisterInstance(CommonCalendarsToICalCalendarsMapper.Create()).As<ICommonCalendarsToICalCalendarsMapper>().SingleInstance();
            builder.RegisterInstance(CommonContactsToVCardContactsMapper.Create()).As<ICommonContactsToVCardContactsMapper>().SingleInstance();
            builder.RegisterInstance(AndroidCalendarMapper.Create()).As<IAndroidCalendarMapper>().SingleInstance();
            builder.RegisterInstance(AndroidContactsMapper.Create()).As<IAndroidContactsMapper>().SingleInstance();
            builder.RegisterInstance(IosCalendarMapper.Create()).As<IIosCalendarMapper>().SingleInstance();
            builder.RegisterInstance(IosContactsMapper.Create()).As<IIosContactsMapper>().SingleInstance();

            builder.RegisterType<ContactsDeserializerFacotry>().As<IContactsDeserializerFacotry>();
            // The contact list provider is per resolve.
            builder.RegisterType<ContactRestoreItemListProvider>().As<IContactRestoreItemListProvider>();

            // The calendar deserializer factory and calendar list provider are per resolve.
            builder.RegisterType<CalendarsDeserializerFactory>().As<ICalendarsDeserializerFactory>();
            builder.RegisterType<CalendarRestoreItemListProvider>().As<ICalendarRestoreItemListProvider>();

            builder.RegisterType<StringBuilderFactory>().As<IStringBuilderFactory>();

            builder.RegisterType<InternetMessageFormatLexicalTokenProvider>().As<IInternetMessageFormatLexicalTokenProvider>();
            builder.RegisterType<InternetMessageFormatLogicalLineFolder>().As<IInternetMessageFormatLogicalLineFolder>();
            builder.RegisterType<InternetMessageFormatWriterFactory>().As<IInternetMessageFormatWriterFactory>();

            // The iCal unparser, its listener, the parse tree factory and the generator are each
            // built per resolve.
            builder.RegisterType<ICalUnparser>().As<IICalUnparser>();
            builder.RegisterType<ICalUnparserListener>().As<IICalUnparserListener>();
            builder.RegisterType<ICalParseTreeFactory>().As<IICalParseTreeFactory>();
            builder.RegisterType<ICalGenerator>().As<IICalGenerator>();

            // Per resolve.
            builder.RegisterType<MediaTypeNameProvider>().As<IMediaTypeNameProvider>();

            // The restore setup initializer, loader, settings preparer, selection builder and
            // backup formatter are all per resolve.
            builder.RegisterType<RestoreSetupInitializer>().As<IRestoreSetupInitializer>();
            builder.RegisterType<RestoreSetupLoader>().As<IRestoreSetupLoader>();
            builder.RegisterType<CurrentRestoreSettingsPreparer>().As<ICurrentRestoreSettingsPreparer>();
            builder.RegisterType<RestoreItemSelectionBuilder>().As<IRestoreItemSelectionBuilder>();
            builder.RegisterType<BackupFormatter>().As<IBackupFormatter>();

            // The size calculators, counters, invalid-character remover and file uploader are per
            // resolve.
            builder.RegisterType<RestoreSizeCalculator>().As<IRestoreSizeCalculator>();
            builder.RegisterType<RestoreFileCounter>().As<IRestoreFileCounter>();
            builder.RegisterType<RestoreItemCounter>().As<IRestoreItemCounter>();
            builder.RegisterType<BackupSizeCalculator>().As<IBackupSizeCalculator>();
            builder.RegisterType<InvalidCharRemover>().As<IInvalidCharRemover>();
            builder.RegisterType<BackupFileUploader>().As<IBackupFileUploader>();

            // The deletor, the folder blacklist and the resources provider are each new per
            // resolve.
            builder.RegisterType<BackupDeletor>().As<IBackupDeletor>();

            builder.RegisterType<BackupFolderBlacklist>().As<IBackupFolderBlacklist>();

            builder.RegisterType<DefaultBackupAndRestoreResourcesProvider>().As<IBackupAndRestoreResourcesProvider>();

            // The data mapper and the restore tree builder are shared.
            builder.RegisterType<BackupDataMapper>().As<IBackupDataMapper>().SingleInstance();
            builder.RegisterType<RestoreTreeBuilder>().As<IRestoreTreeBuilder>().SingleInstance();

            // The provider comes from the hub communication synchronization namespace but is
            // registered here, per resolve.
            builder.RegisterType<SyncSpaceCalculationStrategyProvider>().As<ISyncSpaceCalculationStrategyProvider>();

            // Placement does not limit what a state can depend on, since Autofac resolves
            // dependencies after Build. Placement matters only when a service is registered twice.
            AddBackupAndRestoreStateMachineRegistrations(builder);
        }

        /// <summary>
        /// Public like the WebDav counterpart, and already called by
        /// AddBackupAndRestoreRegistrations. The context is one per container, shared by the
        /// resolver and every state that depends on it; FeatureInitializer is per resolve.
        /// </summary>
        public static void AddBackupAndRestoreStateMachineRegistrations(ContainerBuilder builder) {
            builder.RegisterType<BackupAndRestoreStateContext>().As<IBackupAndRestoreStateContext>().SingleInstance();
            builder.RegisterType<global::App.Core.BackupAndRestore.StateMachine.StateResolver>().As<global::App.Core.BackupAndRestore.StateMachine.IStateResolver>();
            builder.RegisterType<FeatureInitializer>().As<IFeatureInitializer>();
            // Eleven states, each keyed by a BackupAndRestoreStates value and reachable only
            // through that key. A value without a registration here cannot be resolved. Each keyed
            // resolve creates a fresh state object.
            builder.RegisterType<Disabled>().Keyed<global::App.Core.BackupAndRestore.StateMachine.IState>(BackupAndRestoreStates.Disabled);
            builder.RegisterType<WaitingForBackupConfiguration>().Keyed<global::App.Core.BackupAndRestore.StateMachine.IState>(BackupAndRestoreStates.WaitingForBackupConfiguration);
            builder.RegisterType<BackupRunning>().Keyed<global::App.Core.BackupAndRestore.StateMachine.IState>(BackupAndRestoreStates.BackupRunning);
            builder.RegisterType<Idle>().Keyed<global::App.Core.BackupAndRestore.StateMachine.IState>(BackupAndRestoreStates.Idle);
            builder.RegisterType<InitializationErrorUnknown>().Keyed<global::App.Core.BackupAndRestore.StateMachine.IState>(BackupAndRestoreStates.InitializationErrorUnknown);
            builder.RegisterType<InitializationErrorOffline>().Keyed<global::App.Core.BackupAndRestore.StateMachine.IState>(BackupAndRestoreStates.InitializationErrorOffline);
            builder.RegisterType<RestoreRunning>().Keyed<global::App.Core.BackupAndRestore.StateMachine.IState>(BackupAndRestoreStates.RestoreRunning);
            builder.RegisterType<BackupInterruptedOffline>().Keyed<global::App.Core.BackupAndRestore.StateMachine.IState>(BackupAndRestoreStates.BackupInterruptedOffline);
            builder.RegisterType<RestoreInterruptedOffline>().Keyed<global::App.Core.BackupAndRestore.StateMachine.IState>(BackupAndRestoreStates.RestoreInterruptedOffline);
            builder.RegisterType<RestoreInterruptedByUser>().Keyed<global::App.Core.BackupAndRestore.StateMachine.IState>(BackupAndRestoreStates.RestoreInterruptedByUser);
            builder.RegisterType<FeatureInitializing>().Keyed<global::App.Core.BackupAndRestore.StateMachine.IState>(BackupAndRestoreStates.FeatureInitializing);
            // Registered as its own class only, with one shared instance.
            builder.RegisterType<StateMachineInfo>().AsSelf().SingleInstance();
        }

        /// <summary>
        /// Camera upload registrations. Only the UI manager, event manager, state holder and
        /// imported-extensions provider are SingleInstance; every other camera upload type is per
        /// resolve. The method then adds the WpdNet types.
        /// </summary>
        private static void AddCameraUploadRegistrations(ContainerBuilder builder) {
            builder.RegisterType<CameraUploadUIManager>().As<ICameraUploadUIManager>().SingleInstance();

            // The entry fetcher and the fully loaded manager are per resolve.
            builder.RegisterType<WpdEntryFetcher>().As<IWpdEntryFetcher>();
            builder.RegisterType<FullyLoadedWpdManager>().As<IFullyLoadedWpdManager>();

            // The blacklist provider, the settings persister, the path and file providers and
            // CameraUploadSettings itself are per resolve. Each consumer of ICameraUploadSettings
            // therefore gets its own settings object.
            builder.RegisterType<CameraUploadBlacklistedDevicesProvider>().As<ICameraUploadBlacklistedDevicesProvider>();
            builder.RegisterType<CameraUploadSettingsPersister>().As<ICameraUploadSettingsPersister>();
            builder.RegisterType<CameraUploadSettingsPathProvider>().As<ICameraUploadSettingsPathProvider>();
            builder.RegisterType<CameraUploadSettingsFilesProvider>().As<ICameraUploadSettingsFilesProvider>();
            builder.RegisterType<CameraUploadSettings>().As<ICameraUploadSettings>();

            builder.RegisterType<CameraUploadEventManager>().As<ICameraUploadEventManager>().SingleInstance();
            builder.RegisterType<CameraUploadStateHolder>().As<ICameraUploadStateHolder>().SingleInstance();
            builder.RegisterType<CameraUploadImportedExtensionsProvider>().As<ICameraUploadImportedExtensionsProvider>().SingleInstance();
            // The preflight checker, the AutoPlay registrators and the folder name resolver are
            // per resolve.
            builder.RegisterType<CameraUploadPreflightChecker>().As<ICameraUploadPreflightChecker>();
            builder.RegisterType<AutoPlayRegistrator>().As<IAutoPlayRegistrator>();
            builder.RegisterType<AutoPlaySessionRegistrator>().As<IAutoPlaySessionRegistrator>();
            builder.RegisterType<AutoPlaySectionRegistrator>().As<IAutoPlaySectionRegistrator>();
            builder.RegisterType<CameraUploadFolderNameResolver>().As<ICameraUploadFolderNameResolver>();
            // The preparer, transfer manager, invariant checker and transferor are per resolve.
            builder.RegisterType<CameraUploadPreparer>().As<ICameraUploadPreparer>();
            builder.RegisterType<CameraUploadTransferManager>().As<ICameraUploadTransferManager>();
            builder.RegisterType<CameraUploadTransferManagerInvariantChecker>().As<ICameraUploadTransferManagerInvariantChecker>();
            builder.RegisterType<CameraUploadFileTransferor>().As<ICameraUploadFileTransferor>();
            // The finders, content loader, import executor, cleaner and device factory are all per
            // resolve.
            builder.RegisterType<CameraUploadNewItemsFinder>().As<ICameraUploadNewItemsFinder>();
            builder.RegisterType<CameraUploadMainProcessDevicesFinder>().As<ICameraUploadMainProcessDevicesFinder>();
            builder.RegisterType<CameraUploadMainProcessContentLoader>().As<ICameraUploadMainProcessContentLoader>();
            builder.RegisterType<CameraUploadMainProcessImportExecutor>().As<ICameraUploadMainProcessImportExecutor>();
            builder.RegisterType<CameraUploadImportCleaner>().As<ICameraUploadImportCleaner>();
            builder.RegisterType<ImportableDeviceFactory>().As<IImportableDeviceFactory>();
            // The conflict resolver, comparers, name finder, duplicates analyzer and size checker
            // are per resolve.
            builder.RegisterType<CameraUploadConflictResolver>().As<ICameraUploadConflictResolver>();
            builder.RegisterType<CameraUploadDateTimeComparer>().As<ICameraUploadDateTimeComparer>();
            builder.RegisterType<CameraUploadNonConflictingNameFinder>().As<ICameraUploadNonConflictingNameFinder>();
            builder.RegisterType<CameraUploadFileComparer>().As<ICameraUploadFileComparer>();
            builder.RegisterType<CameraUploadDuplicatesAnalyzer>().As<ICameraUploadDuplicatesAnalyzer>();
            builder.RegisterType<CameraUploadSizeChecker>().As<ICameraUploadSizeChecker>();

            AddWpdNetRegistrations(builder);
        }

        /// <summary>
        /// Registers the WpdNet library types, all per resolve. It is called only from
        /// AddCameraUploadRegistrations. DeviceTransferor answers IDeviceTransferer.
        /// </summary>
        private static void AddWpdNetRegistrations(ContainerBuilder builder) {
            builder.RegisterType<ConditionalPropertyBuilder>().As<IConditionalPropertyBuilder>();
            builder.RegisterType<DeviceConnector>().As<IDeviceConnector>();
            builder.RegisterType<DeviceContentFetcher>().As<IDeviceContentFetcher>();
            builder.RegisterType<PortableDeviceValuesReader>().As<IPortableDeviceValuesReader>();
            builder.RegisterType<PropertyBuilder>().As<IPropertyBuilder>();
            builder.RegisterType<WpdContentLoader>().As<IWpdContentLoader>();
            builder.RegisterType<WpdManager>().As<IWpdManager>();
            builder.RegisterType<CimDeviceFinder>().As<ICimDeviceFinder>();
            builder.RegisterType<DateTimeParser>().As<IDateTimeParser>();
            builder.RegisterType<DeviceTransferor>().As<IDeviceTransferer>();
            // The full WpdNet.Lib.Misc names pick that namespace's TaskAdapter and ITask.
            builder.RegisterType<WpdNet.Lib.Misc.TaskAdapter>().As<WpdNet.Lib.Misc.ITask>();
            builder.RegisterType<Win32DiskDriveSearcher>().As<IWin32DiskDriveSearcher>();
        }

        /// <summary>
        /// Both strategies have no As clause, so they are resolvable only by their concrete class
        /// names, each time as new objects.
        /// </summary>
        private static void AddSyncTemplateRegistrations(ContainerBuilder builder) {
            builder.RegisterType<AttachContainerMetadataStrategy>();
            builder.RegisterType<AttachCryptFolderMetadataStrategy>();
        }

        /// <summary>
        /// Private crypt helper, separate from CryptIoCConfig. UserKeyController and
        /// MissingUserKeyNotificator are one per container; the remaining crypt types are per
        /// resolve.
        /// </summary>
        private static void AddCryptRegistrations(ContainerBuilder builder) {
            builder.RegisterType<CryptContainerCreationController>().As<ICryptContainerCreationController>();
            builder.RegisterType<UserKeyController>().As<IUserKeyController>().SingleInstance();
            builder.RegisterType<UserKeyFixer>().As<IUserKeyFixer>();

            // The export path, entry provider, exporter and export helper are per resolve.
            builder.RegisterType<LocalCryptExportPath>().As<ILocalCryptExportPath>();
            builder.RegisterType<LocalCryptEntryProvider>().As<ILocalCryptEntryProvider>();
            builder.RegisterType<LocalCryptEntryExporter>().As<ILocalCryptEntryExporter>();
            builder.RegisterType<LocalCryptEntryExportHelper>().As<ILocalCryptEntryExportHelper>();

            // The deleter result factory, single and multi deleters, sync DB cleaner and worker
            // factory are per resolve.
            builder.RegisterType<LocalContainerDeleterResultFactory>().As<ILocalContainerDeleterResultFactory>();
            builder.RegisterType<LocalSingleContainerDeleter>().As<ILocalSingleContainerDeleter>();
            builder.RegisterType<LocalContainerDeleter>().As<ILocalContainerDeleter>();
            builder.RegisterType<CryptEntrySyncDbCleaner>().As<ICryptEntrySyncDbCleaner>();
            builder.RegisterType<DeleteCryptEntriesWorkerFactory>().As<IDeleteCryptEntriesWorkerFactory>();

            builder.RegisterType<MissingUserKeyNotificator>().As<IMissingUserKeyNotificator>().SingleInstance();

            // The name validator, its rule factory and the feature verifier are per resolve.
            builder.RegisterType<ContainerNameValidator>().As<IContainerNameValidator>();
            builder.RegisterType<ContainerNameValidationRuleFactory>().As<IContainerNameValidationRuleFactory>();

            builder.RegisterType<CryptFeatureVerifier>().As<ICryptFeatureVerifier>();
        }

        /// <summary>
        /// The connection tester, system events adapter and updater handler are per resolve. The
        /// starter, worker and config are registered in AddAppCoreRegistrations.
        /// </summary>
        private static void AddUpdaterRegistrations(ContainerBuilder builder) {
            builder.RegisterType<InternetConnectionTester>().As<IInternetConnectionTester>();
            builder.RegisterType<SystemEventsAdapter>().As<ISystemEvents>();

            builder.RegisterType<UpdaterHandler>().As<IUpdaterHandler>();
        }

        /// <summary>
        /// The config DB connection manager and the repository are one per container, while
        /// WebDavManager, the retry info provider, the strategy provider and the retry handler are
        /// per resolve. The method ends by adding the WebDav state machine.
        /// </summary>
        private static void AddWebDavRegistrations(ContainerBuilder builder) {
            builder.RegisterType<WebDavManager>().As<IWebDavManager>();
            builder.RegisterType<WebDavConfigDbConnectionManager>().As<IWebDavConfigDbConnectionManager>().SingleInstance();
            builder.RegisterType<WebDavRepository>().As<IWebDavRepository>().SingleInstance();
            builder.RegisterType<WebDavAutomaticReloginRetryInfoProvider>().As<IWebDavAutomaticReloginRetryInfoProvider>();
            builder.RegisterType<WebDavConnectionStrategyProvider>().As<IWebDavConnectionStrategyProvider>();
            builder.RegisterType<WebDavRetryHandler>().As<IWebDavRetryHandler>();

            AddWebDavStateMachineRegistrations(builder);
        }

        /// <summary>
        /// Every error-report type is per resolve. UnsupportedErrorReportEmailConfiguration is the
        /// only IErrorReportEmailConfiguration registered here, and DefaultErrorReportFeatureFlag
        /// the only IErrorReportFeatureFlag.
        /// </summary>
        private static void AddErrorReporting(ContainerBuilder builder) {
            builder.RegisterType<ErrorReportEmailSender>().As<IErrorReportEmailSender>();

            builder.RegisterType<ErrorReportBackupMetaData>().As<IErrorReportBackupMetaData>();
            builder.RegisterType<ErrorReportZipCreator>().As<IErrorReportZipCreator>();
            builder.RegisterType<ErrorReportSensitiveDataRemover>().As<IErrorReportSensitiveDataRemover>();
            
            builder.RegisterType<UnsupportedErrorReportEmailConfiguration>().As<IErrorReportEmailConfiguration>();

            builder.RegisterType<ErrorReportController>().As<IErrorReportController>();

            builder.RegisterType<DefaultErrorReportFeatureFlag>().As<IErrorReportFeatureFlag>();
        }

        /// <summary>
        /// The controller, its factory and the default feature flag are per resolve.
        /// </summary>
        private static void AddDeleteDb(ContainerBuilder builder) {
            builder.RegisterType<DeleteDbController>().As<IDeleteDbController>();
            builder.RegisterType<DeleteDbControllerFactory>().As<IDeleteDbControllerFactory>();
            builder.RegisterType<DefaultDeleteDbFeatureFlag>().As<IDeleteDbFeatureFlag>();

        }

        /// <summary>
        /// The sync process manager and factory are per resolve.
        /// </summary>
        private static void AddSyncProcessManagement(ContainerBuilder builder) {
            builder.RegisterType<SyncProcessManager>().As<ISyncProcessManager>();
            builder.RegisterType<SyncProcessFactory>().As<ISyncProcessFactory>();
        }

        /// <summary>
        /// Registers every hub action found in loaded assemblies, followed by hub, UX lifetime and
        /// login services. The method ends by adding the UX process factories.
        /// </summary>
        private static void AddHubCommunication(ContainerBuilder builder) {

            var assemblies = AppDomain.CurrentDomain.GetAssemblies();
            // GetAssemblies returns only the assemblies loaded into the AppDomain at this moment,
            // so an IHubAction class in an assembly not yet loaded is not registered. Autofac's
            // scan takes concrete classes only, so IHubAction itself and abstract bases are
            // skipped. AsImplementedInterfaces exposes each action under every interface it
            // implements, IHubAction included, so IEnumerable<IHubAction> yields one of each.
            // SingleInstance keeps one object per action type.
            builder.RegisterAssemblyTypes(assemblies)
                .Where(type => typeof(IHubAction).IsAssignableFrom(type))
                .AsImplementedInterfaces()
                .SingleInstance();
            // The resolver and the action repository are per resolve.
            builder.RegisterType<HubActionResolver>().As<IHubActionResolver>();

            builder.RegisterType<ActionRepository>().As<IActionRepository>();

            // GlobalIpProperties, PortScanner and UiProcessKiller are per resolve;
            // UxConnectionsCoordinator is shared.
            builder.RegisterType<GlobalIpProperties>().As<IGlobalIpProperties>();
            builder.RegisterType<PortScanner>().As<IPortScanner>();
            builder.RegisterType<UxConnectionsCoordinator>().As<IUxConnectionsCoordinator>().SingleInstance();
            builder.RegisterType<UiProcessKiller>().As<IUiProcessKiller>();

            // Per resolve.
            builder.RegisterType<BackupFileTreeViewBuilder>().As<IBackupFileTreeViewBuilder>();

            //AppToUiCommunicator
            builder.RegisterType<AppToUiCommunicator>().As<IAppToUiCommunicator>();

            // Per resolve.
            builder.RegisterType<LoginDataProvider>().As<ILoginDataProvider>();

            // Shared, so every consumer of ICancellationService works with the same object.
            // InitialSyncStepFactory is per resolve.
            builder.RegisterType<CancellationService>().As<ICancellationService>().SingleInstance();
            builder.RegisterType<InitialSyncStepFactory>().As<IInitialSyncStepFactory>();

            // The UX lifetime watcher here and UxStart below are one per container.
            builder.RegisterType<UxLifetimeWatcher>().As<IUxLifetimeWatcher>().SingleInstance();

            // The notification cache and the UI standard output are per resolve, so each consumer
            // gets its own cache object.
            builder.RegisterType<NotificationCache>().As<INotificationCache>();

            builder.RegisterType<UiStandardOutput>().As<IUiStandardOutput>();

            builder.RegisterType<UxStart>().As<IUxStart>().SingleInstance();

            // The UI process checker and the user tracking id are per resolve.
            builder.RegisterType<UiProcessChecker>().As<IUiProcessChecker>();

            builder.RegisterType<UserTrackingId>().As<IUserTrackingId>();

            AddUxProcessFactories(builder);

        }

        /// <summary>
        /// Registers the Release start info factory and process factory, the only
        /// IUxProcessStartInfoFactory and IUxProcessFactory registrations in this configuration.
        /// </summary>
        private static void AddUxProcessFactories(ContainerBuilder builder)
        {
            builder.RegisterType<ReleaseUxProcessStartInfoFactory>().As<IUxProcessStartInfoFactory>();
            builder.RegisterType<ReleaseUxProcessFactory>().As<IUxProcessFactory>();
        }

        /// <summary>
        /// TreeViewNodeMapper and TreeViewCache are one per container, while the node provider,
        /// tree builder, subscription and name providers, extractor, status helper and member
        /// handler are per resolve.
        /// </summary>
        private static void AddSelectiveSync(ContainerBuilder builder) {
            builder.RegisterType<SelectiveSyncNodeProvider>().As<ISelectiveSyncNodeProvider>();
            // SelectiveSyncTreeBuilder answers the general ITreeBuilder service.
            builder.RegisterType<SelectiveSyncTreeBuilder>().As<ITreeBuilder>();
            builder.RegisterType<TreeSubscriptionProvider>().As<ITreeSubscriptionProvider>();
            builder.RegisterType<TreeNameProvider>().As<ITreeNameProvider>();
            builder.RegisterType<TreeViewNodeMapper>().As<ITreeViewNodeMapper>().SingleInstance();
            builder.RegisterType<SubscriptionExtractor>().As<ISubscriptionExtractor>();

            builder.RegisterType<TreeViewCache>().As<ITreeViewCache>().SingleInstance();

            builder.RegisterType<SelectiveSyncStatusHelper>().As<ISelectiveSyncStatusHelper>();
            builder.RegisterType<PersistOnDemandMemberHandler>().As<IPersistOnDemandMemberHandler>();
        }
        /// <summary>
        /// The notification service is shared; SyncErrorNotificationBuilder is per resolve.
        /// </summary>
        private static void AddUiNotifications(ContainerBuilder builder) {

            builder.RegisterType<UiNotificationService>().As<IUiNotificationService>().SingleInstance();
            
            
            builder.RegisterType<SyncErrorNotificationBuilder>().As<ISyncErrorNotificationBuilder>();
        }

        /// <summary>
        /// Every cross-app IPC type here is per resolve. Each resolve of ICrossAppHost, the client,
        /// the server or the channel factory builds a new object, unlike the app-to-sync endpoints,
        /// which are one per container.
        /// </summary>
        private static void AddCrossAppIpc(ContainerBuilder builder) {
            builder.RegisterType<CrossAppHost>().As<ICrossAppHost>();
            builder.RegisterType<CrossAppCommunicationClient>().As<ICrossAppCommunicationClient>();
            builder.RegisterType<CrossAppCommunicationServer>().As<ICrossAppCommunicationServer>();
            builder.RegisterType<CrossAppHostChannelFactory>().As<ICrossAppHostChannelFactory>();
        }
    }
}
