/*
 * Builds the app's Autofac container in three stages: the shared libraries' registration methods,
 * then the app's own service bindings, then AppIoCConfig's common registrations. When two stages
 * register the same service, Autofac hands out the registration made last, so the order of the
 * stages decides which implementation wins. Services marked SingleInstance are created once per
 * container and shared by every consumer; the rest get a new instance on each resolve.
 */
using App.Core;
using App.Core.App;
using App.Core.Infrastructure;
using App.Core.Migrations;
using App.Core.Services;
using App.Core.WebDav;
using Autofac;
using Autofac.Core;
using Common.Infrastructure;
using Common.Lifecycle;
using Common.Services.ShareService;
using Core.API;
using Core.BackupAndRestore;
using Core.Infrastructure;
using Core.OAuth;
using Core.Services;
using Core.OAuth.TokenRevokers;
using Hub.Infrastructure;
using MultifolderFeature.Infrastructure;
using Pririnor.App.Migrations;
using Pririnor.App.Services;
using Pririnor.App.Services.ShareService;
using Pririnor.App.WCF;
using Pririnor.App.WebDav;
using Pririnor.Shared;
using Security.Infrastructure;

namespace Pririnor.App.Infrastructure;

public static class IoCConfig
{
    /// <summary>
    /// AppCore's registrations include the SQLite and Crypt ones.
    /// </summary>
    public static IContainer BuildContainer()
    {
        var builder = new ContainerBuilder();
        // The library stages run first, so the app bindings below replace any default they
        // registered for the same service.
        CommonIoCConfig.AddCommonRegistrations(builder);
        CoreIoCConfig.AddCoreRegistrations(builder);
        AppCoreIoCConfig.AddAppCoreRegistrations(builder);
        HubIoCConfig.AddHubRegistrations(builder);
        SecurityIoCConfig.AddSecurityRegistrations(builder);
        MultifolderIoCConfig.AddRegistrations(builder);
        SharedIoCConfig.AddSharedRegistrations(builder);

        builder.RegisterType<PririnorSyncClientAppConfig>().As<ISyncClientAppConfig>();
        // One listener lives for the container's lifetime, so every component that resolves
        // IEventListener gets the same instance.
        builder.RegisterType<EventListener>().As<IEventListener>().SingleInstance();
        builder.RegisterType<MigrationExecutor>().As<IMigrationExecutor>();
        builder.RegisterType<MigrationProvider>().As<IMigrationProvider>();
        builder.RegisterType<PortConfig>().As<IPortConfig>();
        builder.RegisterType<UnlimitedUploadRequestSizeService>().As<IUploadRequestSizeService>();
        builder.RegisterType<UnlimitedDownloadRequestSizeService>().As<IDownloadRequestSizeService>();
        builder.RegisterType<TempFolder>().As<ITempFolder>();
        // One instance holds the user's tokens for every caller.
        builder.RegisterType<OAuthService>().As<IOAuthService>().As<IOAuthAccessTokenHandler>().SingleInstance();
        builder.RegisterType<FenbeNixUserSpaceService>().As<IUserSpaceService>().SingleInstance();
        // The backup bindings are named, so they sit beside the default token provider and API
        // service instead of replacing them.
        AddApiServiceRegistrationForBackup(builder);
        builder.RegisterType<AllTokensRevoker>().As<IAllTokensRevoker>();
        builder.RegisterType<ResourcesProvider>().As<IResourcesProvider>();
        builder.RegisterType<UrlProvider>().As<WCFClient.IUrlProvider>();
        builder.RegisterType<ShellExtHost>().As<IShellExtHost>();
        builder.RegisterType<WebDavFeatureToggle>().As<IWebDavFeatureToggle>();
        builder.RegisterType<CredentialAdapter>().As<Common.WebDav.ICredential>();
        builder.RegisterType<CredentialSetAdapter>().As<Common.WebDav.ICredentialSet>();
        builder.RegisterType<PririnorShareServiceConfiguration>().As<IShareServiceConfiguration>();
        builder.RegisterType<Services.AppLanguagesService.AppLanguagesService>().As<IAppLanguagesService>();

        // This stage runs after the app bindings, so its registrations take precedence for any
        // service registered earlier.
        AppIoCConfig.AddCommonRegistrations(builder);

        // Autofac allows Build only once per builder.
        return builder.Build();
    }

    /// <summary>
    /// The backup ApiService and its dir info provider work with the backup-scoped access token.
    /// </summary>
    private static void AddApiServiceRegistrationForBackup(ContainerBuilder builder)
    {
        // The provider is registered under a name only, so a plain resolve of IAccessTokenProvider
        // does not return it. Because it is one SingleInstance registration, the revoker and the
        // named provider are the same object.
        builder.RegisterType<BackupAccessTokenProvider>()
            .Named<IAccessTokenProvider>("backupAccessTokenProvider")
            .As<IBackupAccessTokenRevoker>()
            .SingleInstance();
        // WithParameter hands the constructor the named backup token provider instead of the
        // default one, and the name string must match the one registered above.
        builder.RegisterType<ApiService>()
            .Named<IBaseApiService>("backupApiService")
            .As<IBackupApiService>()
            .WithParameter(ResolvedParameter.ForNamed<IAccessTokenProvider>("backupAccessTokenProvider"))
            .SingleInstance();
        // This registration is not SingleInstance, so each resolve builds a new provider, and
        // every one of them is wired to the single shared backup API service.
        builder.RegisterType<DirInfoProvider>()
            .As<IBackupDirInfoProvider>()
            .WithParameter(ResolvedParameter.ForNamed<IBaseApiService>("backupApiService"));
    }
}
