/*
 * Registers the application's adapters, factories and services with an Autofac ContainerBuilder,
 * so that constructors receive them by interface. A registration without a lifetime call gives a
 * new instance for each resolution. The five registrations marked SingleInstance are shared by
 * every consumer of one container. RegisterCoreTypes must run on the builder before the builder's
 * Build call.
 */
using Autofac;

using Updater.App.Adapter;
using Updater.App.Adapter.CurrentThread;

using Updater.App.Factories;

using Updater.App.Services;
using Updater.App.Services.UpdateServiceExecuter;

using Updater.App.Logging;
using Updater.App.ErrorMessages;
using Updater.App.ViewModel;
using Updater.Common.Converters;

using Updater.Common;
using Updater.Common.Adapter;
using Updater.Common.Interfaces;
using Updater.Common.Logging;
using Updater.Common.Services;
using Updater.Common.Services.ChannelConfigHandler;
using Updater.Common.Services.ChannelUriSelector;

namespace Updater.App.Infrastructure
{
    public static class CoreIoCConfig
    {
        /// <summary>
        /// The three groups are independent. No interface in this file is registered twice, so
        /// their order does not decide which implementation is the default.
        /// </summary>
        public static void RegisterCoreTypes(ContainerBuilder builder)
        {
            RegisterAdapters(builder);
            RegisterFactories(builder);
            RegisterServices(builder);
        }

        /// <summary>
        /// Maps each wrapper adapter to its interface. All of them are per-dependency except the
        /// mutex adapter.
        /// </summary>
        private static void RegisterAdapters(ContainerBuilder builder)
        {
            builder.RegisterType<ApplicationAdapter>()
                .As<IApplication>();

            builder.RegisterType<AssemblyAdapter>()
                .As<IAssembly>();

            builder.RegisterType<ConfigurationManagerAdapter>()
                .As<IConfigurationManager>();

            builder.RegisterType<ConvertAdapter>()
                .As<IConvert>();

            builder.RegisterType<CurrentThreadAdapter>()
                .As<ICurrentThread>();

            // Qualified with Common.Adapter so that EnvironmentAdapter resolves to that
            // namespace's type among the imported namespaces.
            builder.RegisterType<Common.Adapter.EnvironmentAdapter>()
                .As<IEnvironment>();

            builder.RegisterType<FileAdapter>()
                .As<IFile>();

            builder.RegisterType<DirectoryAdapter>()
                .As<IDirectory>();

            builder.RegisterType<FileVersionInfoAdapter>()
                .As<IFileVersionInfo>();

            builder.RegisterType<JavaScriptSerializerAdapter>()
                   .As<IJavaScriptSerializer>();

            // One mutex adapter per container, so every component that resolves IMutex gets the
            // same object.
            builder.RegisterType<MutexAdapter>()
                .As<IMutex>()
                .SingleInstance();

            builder.RegisterType<NotifyIconAdapter>()
                .As<INotifyIcon>();

            builder.RegisterType<PathAdapter>()
                .As<IPath>();

            builder.RegisterType<ProcessAdapter>()
                .As<IProcess>();

            builder.RegisterType<ServicePointManagerAdapter>()
                .As<IServicePointManager>();

            builder.RegisterType<ThreadAdapter>()
                .As<IThread>();

            builder.RegisterType<WebClientAdapter>()
                   .As<IWebClient>();
        }

        /// <summary>
        /// Factories that create framework objects on demand. FileStreamAdapter and SHA512Adapter
        /// are also registered in this group, and every entry here is per-dependency.
        /// </summary>
        private static void RegisterFactories(ContainerBuilder builder)
        {
            builder.RegisterType<AssemblyFactory>()
                .As<IAssemblyFactory>();

            builder.RegisterType<FileStreamAdapter>()
                .As<IFileStream>();

            builder.RegisterType<FileStreamFactory>()
                .As<IFileStreamFactory>();

            builder.RegisterType<FileVersionInfoFactory>()
                .As<IFileVersionInfoFactory>();

            builder.RegisterType<ManagementObjectFactory>()
                .As<IManagementObjectFactory>();

            builder.RegisterType<NotifyIconFactory>()
                .As<INotifyIconFactory>();

            // PipeFactory needs IUpdaterCallback and IUpdaterSettings when it is resolved.
            // UpdaterCallback is registered in RegisterServices.
            builder.RegisterType<PipeFactory>()
                .As<IPipeFactory>();

            builder.RegisterType<ProcessFactory>()
                .As<IProcessFactory>();

            builder.RegisterType<ServiceControllerFactory>()
                .As<IServiceControllerFactory>();

            builder.RegisterType<SHA512Adapter>()
                .As<ISHA512>();

            builder.RegisterType<SHA512Factory>()
                .As<ISHA512Factory>();

            builder.RegisterType<VersionFactory>()
                   .As<IVersionFactory>();

            builder.RegisterType<X509CertificateFactory>()
                .As<IX509CertificateFactory>();

            builder.RegisterType<X509Certificate2Factory>()
                .As<IX509Certificate2Factory>();

            builder.RegisterType<X509ChainFactory>()
                .As<IX509ChainFactory>();
        }

        /// <summary>
        /// Registers the application services. Four of the file's five SingleInstance registrations
        /// are in this group.
        /// </summary>
        private static void RegisterServices(ContainerBuilder builder)
        {
            builder.RegisterType<AppConfigHandler>()
                .As<IAppConfigHandler>();

            // AppController is shared across the container, like ConfigService,
            // CustomResourceManager and LifeCycleController.
            builder.RegisterType<AppController>()
                .As<IAppController>()
                .SingleInstance();

            builder.RegisterType<ArgumentHandler>()
                .As<IArgumentHandler>();

            // Qualified because, inside Updater.App, the bare name ErrorMessages refers to the
            // namespace Updater.App.ErrorMessages, not to the class.
            builder.RegisterType<ErrorMessages.ErrorMessages>()
                .As<IErrorMessages>();

            builder.RegisterType<ErrorMessageViewFactory>()
                .As<IErrorMessageViewFactory>();

            builder.RegisterType<BootStrapper>()
                .As<IBootStrapper>();

            builder.RegisterType<ByteConverter>()
                .As<IByteConverter>();

            builder.RegisterType<ClientService>()
                .As<IClientService>();

            // Shared, so the configuration that LoadConfigs stores in ConfigService's properties
            // is seen by every component that resolves IConfigService.
            builder.RegisterType<ConfigService>()
                .As<IConfigService>()
                .SingleInstance();

            builder.RegisterType<CustomResourceManager>()
                   .As<ICustomResourceManager>()
                   .SingleInstance();

            builder.RegisterType<Downloader>()
                .As<IDownloader>();

            builder.RegisterType<TempFolderPathProvider>()
                   .As<ITempFolderPathProvider>();

            builder.RegisterType<Hasher>()
                .As<IHasher>();

            // Shared LifeCycleController. UpdateServiceExecuterProxy calls its
            // WaitForMaintenanceServiceAndContinueUpdate, so the proxy and the other consumers act
            // on one instance.
            builder.RegisterType<LifeCycleController>()
                .As<ILifeCycleController>()
                .SingleInstance();

            builder.RegisterType<PathBuilder>()
                .As<IPathBuilder>();

            builder.RegisterType<PostUpdateConfigHandler>()
                .As<IPostUpdateConfigHandler>();

            builder.RegisterType<PrenotificationController>()
                .As<IPrenotificationController>();

            builder.RegisterType<PreNotificationErrorProvider>()
                .As<IPreNotificationErrorProvider>();

            builder.RegisterType<PreNotificationProvider>()
                .As<IPreNotificationProvider>();

            builder.RegisterType<SelfUpdater>()
                .As<ISelfUpdater>();

            // SignatureHandler is the implementation served for ISignatureService.
            builder.RegisterType<SignatureHandler>()
                .As<ISignatureService>();

            builder.RegisterType<SignatureSubjectValidator>()
                .As<ISignatureSubjectValidator>();

            builder.RegisterType<SignatureValidator>()
                .As<ISignatureValidator>();

            builder.RegisterType<SystemConfigHandler>()
                .As<ISystemConfigHandler>();

            // UpdaterCallback is the object that PipeFactory wraps in an InstanceContext to
            // receive duplex calls from the service.
            builder.RegisterType<UpdaterCallback>()
                   .As<IUpdaterCallback>();

            // Qualified because a bare Updater inside this namespace names the root namespace, not
            // the Services.Updater class.
            builder.RegisterType<Services.Updater>()
                   .As<IUpdater>();

            builder.RegisterType<UpdateController>()
                .As<IUpdateController>();

            builder.RegisterType<UpdateConfigHandler>()
                .As<IUpdateConfigHandler>();

            // Per-dependency, so each resolution of ILogger constructs a new UpdaterNLogLogger,
            // and its constructor replaces the global NLog configuration.
            builder.RegisterType<UpdaterNLogLogger>()
                .As<ILogger>();

            // Components that ask for IUpdateServiceExecuter, such as
            // MaintenanceServiceSelfUpdater, receive this proxy. The proxy obtains the real pipe
            // channel from IPipeFactory, not from the container.
            builder.RegisterType<UpdateServiceExecuterProxy>()
                .As<IUpdateServiceExecuter>();

            builder.RegisterType<VersionHandler>()
                   .As<IVersionHandler>();

            builder.RegisterType<VersionChecker>()
                .As<IVersionChecker>();

            builder.RegisterType<MaintenanceServiceSelfUpdater>()
                .As<IMaintenanceServiceSelfUpdater>();

            builder.RegisterType<ChannelConfigHandler>()
                .As<IChannelConfigHandler>();

            builder.RegisterType<ChannelUrlSelector>()
                .As<IChannelUrlSelector>();

            // WhitelistUrlValidator depends on IChannelConfigHandler, which is registered just
            // above.
            builder.RegisterType<WhitelistUrlValidator>()
                .As<IWhitelistUrlValidator>();

            builder.RegisterType<UserAgent>()
                .As<IUserAgent>();
        }
    }
}
