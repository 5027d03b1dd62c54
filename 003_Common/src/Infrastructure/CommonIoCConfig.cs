/*
 * Registers the common library's implementations with an Autofac ContainerBuilder, mapping each
 * concrete type to the interface consumers resolve. AddCommonRegistrations is the entry point: it
 * adds a flat list of registrations, then calls private helpers that add groups for shortcuts,
 * WebDav, crypt, reflection, app credentials and channel configuration. The shortcut group is
 * chosen at registration time from the running OS version, so the container's contents depend on
 * the machine that builds it. All registrations must be made before the builder is built.
 */
using Autofac;
using System;
using Common.AppCredentialManagement;
using Common.AppCredentialManagement.Adapter;
using Common.Adapter;
using Common.Adapter.PathTooLongValidator;
using Common.Adapter.User32;
using Common.Adapter.Uxtheme;
using Common.Adapter.WebRequest;
using Common.Services;
using Common.Services.ChannelConfiguration;
using Common.Services.ExplorerService;
using Common.Services.HashEncryptionService;
using Common.Services.NativeMethodsService;
using Common.Services.OperationSystemService;
using Common.Services.PathProvider;
using Common.Services.RegistryService;
using Common.Services.SettingsRepository;
using Common.Services.SettingsService;
using Common.Services.ShortcutService;
using Common.Services.WindowsIdentityService;
using Common.Services.ShortcutService.CloudStorage;
using Common.Services.ShortcutService.FavouriteShortcut;
using Common.Services.ShortcutService.ShortcutInformation;
using Common.Services.SystemPathBuilder;
using Common.UserManagement;
using Common.WebDav;
using Common.WebDav.WNetAliasSanitizer;
using Common.Reflection;
using Common.PasswordManagement;
using Common.Crypt;
using Common.DB.Encryption;
using Common.Converters;

namespace Common.Infrastructure
{
	/// <summary>
	/// Static and stateless; it only writes registrations into the builder it is given.
	/// </summary>
	public static class CommonIoCConfig
	{
		/// <summary>
		/// Must be called before builder.Build(). Registrations without SingleInstance use
		/// Autofac's default of a new instance per resolve; if a caller later registers the same
		/// interface again, Autofac by default uses the last registration.
		/// </summary>
		public static void AddCommonRegistrations(ContainerBuilder builder)
		{
			// Example: each resolve of INetworkInterface creates a new NetworkInterfaceAdapter,
			// since no lifetime is set here.
			builder.RegisterType<NetworkInterfaceAdapter>().As<INetworkInterface>();
			builder.RegisterType<DirectoryAdapter>().As<IDirectory>();
			builder.RegisterType<DirectoryInfoFactory>().As<IDirectoryInfoFactory>();
			// SingleInstance gives one object for the container's whole lifetime, shared by every
			// consumer; any per-resolve services such a singleton takes in its constructor stay
			// alive with it.
			builder.RegisterType<ProcessKiller>().As<IProcessKiller>().SingleInstance();
			builder.RegisterType<FileAdapter>().As<IFile>();
			builder.RegisterType<FileInfoFactory>().As<IFileInfoFactory>();
			builder.RegisterType<GuidAdapter>().As<IGuid>();
			// HashEncryptionConfig is registered twice, once per interface, so each interface
			// resolves to its own new instance rather than a shared one.
			builder.RegisterType<HashEncryptionConfig>().As<IHashEncryptionDeriveBytesConfig>();
			builder.RegisterType<HashEncryptionConfig>().As<IHashEncryptionAlgorithmConfig>();
			builder.RegisterType<Rfc2898HashEncryptionDeriveBytesFactory>().As<IHashEncryptionDeriveBytesFactory>();
			builder.RegisterType<AesManagedHashEncryptionAlgorithmFactory>().As<IHashEncryptionAlgorithmFactory>();
			builder.RegisterType<HashEncryptionService>().As<IHashEncryptionService>();
			builder.RegisterType<NavigationPaneManager>().As<INavigationPaneManager>();
			builder.RegisterType<OperationSystemService>().As<IOperationSystemService>();
			// PathAdapter is a singleton while FileAdapter and DirectoryAdapter above create a new
			// object per resolve.
			builder.RegisterType<PathAdapter>().As<IPath>().SingleInstance();
			builder.RegisterType<ProcessFactory>().As<IProcessFactory>();
			builder.RegisterType<ProviderPlaceholderService>().As<IProviderPlaceholderService>().SingleInstance();
			builder.RegisterType<RegistryService>().As<IRegistryService>().SingleInstance();
			builder.RegisterType<SettingsRepository>().As<ISettingsRepository>();
			// Shared across the container, so any state this service keeps is visible to every
			// consumer.
			builder.RegisterType<SettingsService>().As<ISettingsService>().SingleInstance();
			builder.RegisterType<SettingsFactory>().As<ISettingsFactory>();
			builder.RegisterType<SettingsEncryption>().As<ISettingsEncryption>();
			builder.RegisterType<ShortcutCreationInformationService>().As<IShortcutCreationInformationService>().SingleInstance();
			builder.RegisterType<SyncRootProviderRegistrator>().As<ISyncRootProviderRegistrator>();
			builder.RegisterType<SystemPathBuilder>().As<ISystemPathBuilder>().SingleInstance();
			builder.RegisterType<TaskAdapter>().As<ITask>().SingleInstance();
			builder.RegisterType<ThreadedTimerFactory>().As<IThreadedTimerFactory>();
			builder.RegisterType<TimerAdapter>().As<ITimer>();
			builder.RegisterType<TimerFactory>().As<ITimerFactory>();
			builder.RegisterType<UserCache>().As<IUserCache>().SingleInstance();
			builder.RegisterType<WebRequestAdapter>().As<IWebRequest>();
			builder.RegisterType<WindowsIdentityService>().As<IWindowsIdentityService>().SingleInstance();
			builder.RegisterType<StreamReaderFactory>().As<IStreamReaderFactory>().SingleInstance();
			builder.RegisterType<StreamWriterFactory>().As<IStreamWriterFactory>().SingleInstance();
			builder.RegisterType<DateTimeFactory>().As<IDateTimeFactory>();
			builder.RegisterType<LocalAppDataRepositoriesFolderPathProvider>().As<ILocalAppDataRepositoriesFolderPathProvider>().SingleInstance();				
			builder.RegisterType<LocalAppDataUserAccountFolderPathProvider>().As<ILocalAppDataUserAccountFolderPathProvider>().SingleInstance();
			builder.RegisterType<Win32FileApi>().As<IWin32FileApi>();
			builder.RegisterType<WebExceptionFactory>().As<IWebExceptionFactory>();
			builder.RegisterType<FileStreamFactory>().As<IFileStreamFactory>();
			builder.RegisterType<DriveInfoFactory>().As<IDriveInfoFactory>();
			builder.RegisterType<ByteConverter>().As<IByteConverter>();
			builder.RegisterType<WindowsIdentityFactory>().As<IWindowsIdentityFactory>();
			builder.RegisterType<Shell32Adapter>().As<IShell32>();
			builder.RegisterType<NativeMethodsService>().As<INativeMethodsService>();
			builder.RegisterType<KnownFoldersPathProvider>().As<IKnownFoldersPathProvider>();
			builder.RegisterType<SynchronizationContextFactory>().As<ISynchronizationContextFactory>();
			builder.RegisterType<BackgroundWorkerFactory>().As<IBackgroundWorkerFactory>();
			builder.RegisterType<UxthemeAdapter>().As<IUxthemeDll>();
			builder.RegisterType<User32Adapter>().As<IUser32Dll>();
			builder.RegisterType<EnvironmentAdapter>().As<IEnvironment>();
			builder.RegisterType<BufferAdapter>().As<IBuffer>();
			// Written with its full namespace because Common.Adapter.ZipFile is not among the
			// using directives.
			builder.RegisterType<Common.Adapter.ZipFile.ZipFileAdapter>().As<Common.Adapter.ZipFile.IZipFile>();
			builder.RegisterType<SmtpClientAdapter>().As<ISmtpClient>();
			builder.RegisterType<RegistryAdapter>().As<IRegistry>();
			builder.RegisterType<SpinWaitAdapter>().As<ISpinWait>();
			builder.RegisterType<MemoryStreamFactory>().As<IMemoryStreamFactory>();
			builder.RegisterType<WNetWrapper>().As<IWNetWrapper>();
			builder.RegisterType<WNetAliasSanitizer>().As<IWNetAliasSanitizer>();
			builder.RegisterType<WNetAliasHash>().As<IWNetAliasHash>();
			builder.RegisterType<ManualResetEventSlimFactory>().As<IManualResetEventSlimFactory>();
			builder.RegisterType<MutexFactory>().As<IMutexFactory>();
			builder.RegisterType<SemaphoreSlimFactory>().As<ISemaphoreSlimFactory>();
			builder.RegisterType<FieldInfoFactory>().As<IFieldInfoFactory>();
			builder.RegisterType<TypeFactory>().As<ITypeFactory>();
			builder.RegisterType<ProtectedDataAdapter>().As<IProtectedData>();
			builder.RegisterType<UserEncryption>().As<IUserEncryption>();
			builder.RegisterType<Base64UserEncryptionEncoding>().As<IUserEncryptionEncoding>();
			builder.RegisterType<AppVersionService>().As<IAppVersionService>();
			builder.RegisterType<JsonConvertAdapter>().As<IJsonConvert>().SingleInstance();
			builder.RegisterType<AssemblyFactory>().As<IAssemblyFactory>();
			builder.RegisterType<CancellationTokenSourceFactory>().As<ICancellationTokenSourceFactory>().SingleInstance();
			builder.RegisterType<ProgressFactory>().As<IProgressFactory>();
			builder.RegisterType<PathTooLongValidator>().As<IPathTooLongValidator>();
			builder.RegisterType<WritePrivateProfileStringDllImportWrapper>().As<IWritePrivateProfileStringDllImport>();

			// The helper groups run after the flat list; none of them registers an interface
			// already registered above, so their order does not change which implementation is
			// used.
			RegisterShortcutService(builder);
			RegisterWebDav(builder);
			RegisterCrypt(builder);
			RegisterReflection(builder);
			RegisterAppCredentialManagement(builder);
			RegisterChannelConfigurations(builder);
		}

		/// <summary>
		/// Registers the password repository and sanitizing rules, both per resolve.
		/// </summary>
		private static void RegisterWebDav(ContainerBuilder builder)
		{
			builder.RegisterType<PasswordRepository>().As<IPasswordRepository>();
			builder.RegisterType<SanitizingRules>().As<ISanitizingRules>();
		}

		private static void RegisterReflection(ContainerBuilder builder)
		{
			builder.RegisterType<FieldReflectorFactory>().As<IFieldReflectorFactory>();
			builder.RegisterType<TypeReflectorFactory>().As<ITypeReflectorFactory>();
		}

		/// <summary>
		/// Picks the IShortcutService implementation once, at registration time, from the OS
		/// version of the machine building the container.
		/// </summary>
		private static void RegisterShortcutService(ContainerBuilder builder)
		{
			// Starts false so that a failed OS check falls back to the favorites-based service.
			bool isWin10 = false;

			// Any exception from the OS check is swallowed and leaves isWin10 false.
			try
			{
				// Constructed directly rather than resolved, because no container exists yet while
				// the builder is being filled.
				isWin10 = new OperationSystemService().IsWin10OrGreater();
			}
			catch (Exception)
			{
			}

			// Example: on Windows 10 or later the check returns true, so IShortcutService resolves
			// to CloudStorageProviderService; otherwise to FavoritesShortcutService.
			if (isWin10)
			{
				builder.RegisterType<CloudStorageProviderService>().As<IShortcutService>().SingleInstance();
				// IWindowsFileExplorer is registered only on this branch, so resolving it, or
				// anything that needs it, fails on older systems.
				builder.RegisterType<WindowsFileExplorer>().As<IWindowsFileExplorer>();
			}
			else
			{
				// Singleton in either branch, so every consumer shares the one shortcut service.
				builder.RegisterType<FavoritesShortcutService>().As<IShortcutService>().SingleInstance();
			}
		}

		private static void RegisterCrypt(ContainerBuilder builder)
		{
			builder.RegisterType<DefaultCryptFeatureFlag>().As<ICryptFeatureFlag>();
		}

		/// <summary>
		/// All credential types here are per resolve except AppCredentials, which the last line
		/// makes a singleton.
		/// </summary>
		private static void RegisterAppCredentialManagement(ContainerBuilder builder)
		{
			builder.RegisterType<CredentialFactory>().As<ICredentialFactory>();
			builder.RegisterType<CredentialSetFactory>().As<ICredentialSetFactory>();
			builder.RegisterType<AppCredentialManagementConfig>().As<IAppCredentialManagementConfig>();
			builder.RegisterType<AppCredentialFactory>().As<IAppCredentialFactory>();
			builder.RegisterType<AppCredentialMapper>().As<IAppCredentialMapper>();
			builder.RegisterType<AppCredentialRepository>().As<IAppCredentialRepository>();
			builder.RegisterType<AppSecretGenerator>().As<IAppSecretGenerator>();
			builder.RegisterType<Base64AppSecretEncoder>().As<IAppSecretEncoder>();
			builder.RegisterType<AppSecretProtector>().As<IAppSecretProtector>();
			builder.RegisterType<AppCredentials>().As<IAppCredentials>().SingleInstance();
		}

		/// <summary>
		/// Only the channel configuration factory, per resolve.
		/// </summary>
		private static void RegisterChannelConfigurations(ContainerBuilder builder)
		{
			builder.RegisterType<ChannelConfigurationFactory>().As<IChannelConfigurationFactory>();
		}
	}
}
