/*
 * Registers the multifolder types with Autofac in two sets. The sync set gets the shared database
 * types and the read-only queries, and the app set adds the write commands. The database context,
 * connection manager, repository and path item factory are single instances shared by every
 * resolver. Queries and commands have no lifetime set, so Autofac creates a new one per resolve.
 */
using Autofac;
using Common.IoC;
using MultifolderFeature.Common.DataAccess;
using MultifolderFeature.Common.DB;
using MultifolderFeature.Common.Model;

namespace MultifolderFeature.Common.Infrastructure
{
    public static class MultifolderCommonIoCConfig
    {
        public static void AddSyncRegistrations(ContainerBuilder builder)
        {
            AddBaseRegistrations(builder);
            // Without AddWriteDataAccess, neither IMultifolderDataAccessFactory nor the commands
            // are registered, so the sync side can only resolve the read-only factory.
            AddReadDataAccess(builder);
        }
        public static void AddAppRegistrations(ContainerBuilder builder)
        {
            AddBaseRegistrations(builder);
            AddReadDataAccess(builder);
            AddWriteDataAccess(builder);
        }

        private static void AddBaseRegistrations(ContainerBuilder builder)
        {
            builder.RegisterType<MultifolderDbContext>().As<IMultifolderDbContext>().SingleInstance();
            // One manager per container means DisposeConnectionCommand disposes the same manager
            // that the repository and database context use.
            builder.RegisterType<MultifolderDbConnectionManager>().As<IMultifolderDbConnectionManager>().SingleInstance();
            builder.RegisterType<MultifolderRepository>().As<IMultifolderRepository>().SingleInstance();
            // MultifolderPathItemFactory depends on IMultifolderReadonlyDataAccessFactory, which
            // AddReadDataAccess registers in both sets.
            builder.RegisterType<MultifolderPathItemFactory>().As<IMultifolderPathItemFactory>().SingleInstance();
        }

        private static void AddWriteDataAccess(ContainerBuilder builder)
        {
            // The same factory class is also registered under the read-only interface in
            // AddReadDataAccess, and each interface resolves its own new instance.
            builder.RegisterType<MultifolderDataAccessFactory>().As<IMultifolderDataAccessFactory>();

            builder.RegisterType<AddCommand>().As<IAddCommand>();
            builder.RegisterType<RemoveByPathCommand>().As<IRemoveByPathCommand>();
            builder.RegisterType<InitializeDatabaseCommand>().As<IInitializeDatabaseCommand>();
            builder.RegisterType<DisposeConnectionCommand>().As<IDisposeConnectionCommand>();

        }

        private static void AddReadDataAccess(ContainerBuilder builder)
        {
            builder.RegisterType<MultifolderDataAccessFactory>().As<IMultifolderReadonlyDataAccessFactory>();

            builder.RegisterType<IsMultifolderQuery>().As<IIsMultifolderQuery>();
            builder.RegisterType<PathFromLuidQuery>().As<IPathFromLuidQuery>();
            builder.RegisterType<GetMultifolderRootLuidsQuery>().As<IGetMultifolderRootLuidsQuery>();
            builder.RegisterType<GetMultifolderRootPathsQuery>().As<IGetMultifolderRootPathsQuery>();
            builder.RegisterType<ContainsMultifolderQuery>().As<IContainsMultifolderQuery>();
            builder.RegisterType<SyncRunRootDataQuery>().As<ISyncRunRootDataQuery>();
            builder.RegisterType<ContainsApiPathQuery>().As<IContainsApiPathQuery>();
            builder.RegisterType<GetMultifolderNamesQuery>().As<IGetMultifolderNamesQuery>();
            builder.RegisterType<GetAllMultifolderQuery>().As<IGetAllMultifoldersQuery>();
            builder.RegisterType<GetMultifolderCountQuery>().As<IGetMultifolderCountQuery>();
        }
    }
}
