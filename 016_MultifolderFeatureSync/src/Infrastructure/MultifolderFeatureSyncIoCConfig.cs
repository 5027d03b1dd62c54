/*
 * Registers the multifolder sync implementations with an Autofac container builder, mapping each
 * concrete type to the interfaces that other code resolves. It first delegates the shared
 * registrations, then adds this feature's own types. Types marked SingleInstance are shared by
 * every resolver for the container's lifetime, while the others get a new instance on each
 * resolution, which is Autofac's default.
 */
using Autofac;
using Common.Infrastructure;
using MultifolderFeature.Common.Infrastructure;
using MultifolderFeature.Sync.Exception;
using MultifolderFeature.Sync.Persistence;
using MultifolderFeature.Sync.Sync;
using MultifolderFeature.Sync.Validation;
using Sync.Infrastructure;
using Sync.Persistence;
using Sync.Persistence.SDSManagement;
using Sync.Services;
using Sync.SyncEngine;

namespace MultifolderFeature.Sync.Infrastructure
{
    public static class MultifolderFeatureSyncIoCConfig
    {
        public static void AddRegistrations(ContainerBuilder builder)
        {
            // This call must stay first: in Autofac, when a service is registered more than once,
            // the later registration becomes the default.
            MultifolderCommonIoCConfig.AddSyncRegistrations(builder);

            builder.RegisterType<MultifolderFeatureSyncContext>().As<global::Sync.MultifolderInterfaces.IMultifolderFeatureSyncContext>()
                .SingleInstance();

            // One shared instance serves both interfaces, so the provider's cast of the container
            // to a data store succeeds.
            builder.RegisterType<SyncDataStoreContainer>().As<ISyncDataStoreContainer>()
               .As<ISyncDataStore>().SingleInstance();

            builder.RegisterType<SyncDataStoreProvider>().As<ISyncDataStoreProvider>().SingleInstance();

            builder.RegisterType<MultifolderSyncDataStoreUtilityFactory>().As<IMultifolderSyncDataStoreUtilityFactory>();

            // A single watcher serves both interfaces, so a StopSingle call reaches the same
            // object that is resolved as ISyncFolderWatcher.
            builder.RegisterType<MultiSyncFolderWatcher>().As<IMultiSyncFolderWatcher>().As<ISyncFolderWatcher>()
               .SingleInstance();

            builder.RegisterType<MultifolderSyncRunner>().As<ISyncRunner>() ;

            builder.RegisterType<MultifolderSyncDataStoreCreator>().As<ISyncDataStoreCreator>();

            builder.RegisterType<MultifolderSubscriptionContext>().As<IMultifolderSubscriptionContext>();

            builder.RegisterType<MultifolderConnection>().As<IMultifolderConnection>();

            builder.RegisterType<MultifolderApiPathFactory>().As<IApiPathFactory>();

            // Being a singleton, every consumer sees the same cached roots after a Refresh.
            builder.RegisterType<MultifolderRootCache>().As<IMultifolderRootCache>()
                .SingleInstance();

            builder.RegisterType<UnsyncedContent>().As<IUnsyncedContent>();

            builder.RegisterType<MultifolderSafetyName>().As<IMultifolderSafetyName>();

            builder.RegisterType<ValidationRuleProvider>().As<IValidationRuleProvider>();

            builder.RegisterType<MultifolderLocalConnection>().As<IMultifolderLocalConnection>();

            builder.RegisterType<MultifolderRemoteConnection>().As<IMultifolderRemoteConnection>();

            builder.RegisterType<ValidationRuleFactory>().As<IValidationRuleFactory>();

            builder.RegisterType<ContainerMovedMemory>().As<Core.MultifolderInterfaces.IContainerMovedMemory>();
        }
    }
}
