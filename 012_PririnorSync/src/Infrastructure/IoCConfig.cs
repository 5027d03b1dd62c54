/*
 * Builds the Autofac container. The common, core, sync, shared and multifolder registration sets
 * are added first, followed by this app's own bindings. Later registrations replace earlier ones
 * for the same service.
 */
using Autofac;
using Common.Infrastructure;
using Common.Lifecycle;
using Core.Infrastructure;
using Core.Services;
using MultifolderFeature.Sync.Infrastructure;
using Sync.Infrastructure;
using Sync.Services;
using Sync.SyncEngine;
using Sync.Services.ChunkSizeProvider;
using Pririnor.Shared;

namespace Pririnor.Sync.Infrastructure;

public static class IoCConfig
{
    public static IContainer BuildContainer()
    {
        var builder = new ContainerBuilder();
        CommonIoCConfig.AddCommonRegistrations(builder);
        CoreIoCConfig.AddCoreRegistrations(builder);
        SyncIoCConfig.AddRegistrations(builder);
        SharedIoCConfig.AddSharedRegistrations(builder);
        MultifolderFeatureSyncIoCConfig.AddRegistrations(builder);
        builder.RegisterType<FenbeNixR2LPlainPathMapperFactory>().As<IR2LPlainPathMapperFactory>();
        builder.RegisterType<UnlimitedUploadRequestSizeService>().As<IUploadRequestSizeService>();
        builder.RegisterType<UnlimitedDownloadRequestSizeService>().As<IDownloadRequestSizeService>();
        builder.RegisterType<PortConfig>().As<IPortConfig>();
        // These calls must stay after the shared registration calls, because Autofac resolves the
        // last registration of a service by default; moving them earlier would let the core
        // defaults win.
        OverwriteCoreRegistrations(builder);
        OverwriteChunkSizeProvider(builder);

        return builder.Build();
    }

    private static void OverwriteCoreRegistrations(ContainerBuilder builder)
    {
        builder.RegisterType<FenbeNixExcludedPathChecker>().As<IExcludedPathChecker>();
    }

    private static void OverwriteChunkSizeProvider(ContainerBuilder builder)
    {
        // With SingleInstance, every resolve returns one shared provider for the container's
        // lifetime.
        builder.RegisterType<DynamicChunkSizeProvider>().As<IChunkSizeProvider>().SingleInstance();
    }
}
