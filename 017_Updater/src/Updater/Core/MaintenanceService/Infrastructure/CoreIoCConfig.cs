/*
 * Registers the adapters over system APIs and the update services behind their interfaces, as an
 * extension method on ContainerBuilder. None of the registrations uses SingleInstance, so each
 * resolve creates a new object. Registration order does not matter for dependencies, because
 * Autofac resolves them only when a service is requested. For a service that is registered again
 * later, the later registration wins.
 */
using Autofac;
using Updater.Common.Adapter;
using Updater.Common.Interfaces;
using Updater.Common.Logging;
using Updater.Common.Services;
using Updater.Common.Services.ChannelConfigHandler;
using Updater.Common.Services.ChannelUriSelector;
using Updater.Core.MaintenanceService.Adapter;
using Updater.Core.MaintenanceService.Logging;
using Updater.Core.MaintenanceService.Services;

namespace Updater.Core.MaintenanceService.Infrastructure
{
  /// <summary>
  /// Registrations shared by every maintenance service; the product adds its settings, constants,
  /// host controller, executer and service controller.
  /// </summary>
  public static class CoreIoCConfig
  {
    /// <summary>
    /// This must run before the builder is built.
    /// </summary>
    public static void RegisterCoreTypes(this ContainerBuilder builder)
    {
      // Each adapter over a system type is registered behind its own interface, so services depend
      // on the interface rather than on a static API.
      builder.RegisterType<DirectoryAdapter>().As<IDirectory>();
      builder.RegisterType<EnvironmentAdapter>().As<IEnvironment>();
      builder.RegisterType<FileAdapter>().As<IFile>();
      builder.RegisterType<FileStreamFactory>().As<IFileStreamFactory>();
      builder.RegisterType<FileVersionInfoFactory>().As<IFileVersionInfoFactory>();
      builder.RegisterType<PathAdapter>().As<IPath>();
      builder.RegisterType<ProcessFactory>().As<IProcessFactory>();
      builder.RegisterType<ServiceBaseFactory>().As<IServiceBaseFactory>();
      builder.RegisterType<ServiceHostFactory>().As<IServiceHostFactory>();
      builder.RegisterType<ServicePointManagerAdapter>().As<IServicePointManager>();
      builder.RegisterType<SHA512Factory>().As<ISHA512Factory>();
      builder.RegisterType<StreamWriterFactory>().As<IStreamWriterFactory>();
      builder.RegisterType<UTF8EncodingFactory>().As<IUTF8EncodingFactory>();
      // Its constructor takes IUserAgent, which the UserAgent registration further down supplies.
      builder.RegisterType<WebClientAdapter>().As<IWebClient>();
      builder.RegisterType<X509CertificateFactory>().As<IX509CertificateFactory>();
      builder.RegisterType<X509Certificate2Factory>().As<IX509Certificate2Factory>();
      builder.RegisterType<X509ChainFactory>().As<IX509ChainFactory>();

      // These are the update services, and a new instance of each is created on every resolve.
      builder.RegisterType<BatchFileService>().As<IBatchFileService>();
      builder.RegisterType<BootStrapper>().As<IBootStrapper>();
      builder.RegisterType<ChannelConfigHandler>().As<IChannelConfigHandler>();
      builder.RegisterType<ChannelUrlSelector>().As<IChannelUrlSelector>();
      builder.RegisterType<ClientService>().As<IClientService>();
      builder.RegisterType<Downloader>().As<IDownloader>();
      builder.RegisterType<Hasher>().As<IHasher>();
      // Each resolve builds a new logger, and each construction replaces NLog's global
      // configuration.
      builder.RegisterType<MaintenanceServiceNLogLogger>().As<ILogger>();
      builder.RegisterType<MaintenanceServiceSelfUpdateController>().As<IMaintenanceServiceSelfUpdateController>();
      builder.RegisterType<PathBuilder>().As<IPathBuilder>();
      builder.RegisterType<PathUtils>().As<IPathUtils>();
      builder.RegisterType<SelfUpdateController>().As<ISelfUpdateController>();
      builder.RegisterType<SetupExecuter>().As<ISetupExecuter>();
      builder.RegisterType<SignatureHandler>().As<ISignatureService>();
      builder.RegisterType<SignatureSubjectValidator>().As<ISignatureSubjectValidator>();
      builder.RegisterType<SignatureValidator>().As<ISignatureValidator>();
      builder.RegisterType<TempFolderPathProvider>().As<ITempFolderPathProvider>();
      builder.RegisterType<UpdateConfigHandler>().As<IUpdateConfigHandler>();
      builder.RegisterType<UpdateController>().As<IUpdateController>();
      builder.RegisterType<UserAgent>().As<IUserAgent>();
      builder.RegisterType<VersionHandler>().As<IVersionHandler>();
    }
  }
}
