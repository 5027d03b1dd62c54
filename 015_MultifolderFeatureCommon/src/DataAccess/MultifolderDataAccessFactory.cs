/*
 * Hands out multifolder commands and queries by resolving each one from the static IoCContainer.
 * Where one needs a parameter, it sets that parameter on the resolved object before returning it,
 * and the caller then calls Execute. One class serves both the read-only and the full factory
 * interface, and the registrations decide which of them a consumer can get. Nothing runs against
 * the database until Execute.
 */
using Common.IoC;
using MultifolderFeature.Common.DB;
using MultifolderFeature.Common.Model;

namespace MultifolderFeature.Common.DataAccess
{
    public class MultifolderDataAccessFactory : IMultifolderDataAccessFactory, IMultifolderReadonlyDataAccessFactory
    {
        public IInitializeDatabaseCommand InitializeDatabase() => IoCContainer.Resolve<IInitializeDatabaseCommand>();
        public IDisposeConnectionCommand DisposeConnection() => IoCContainer.Resolve<IDisposeConnectionCommand>();
        /// <summary>
        /// The returned command holds these values until Execute. Resolving again gives a separate
        /// instance, since the command type is registered without SingleInstance.
        /// </summary>
        public IAddCommand Add(string luid, string path, string apiName)
        {
            var command = IoCContainer.Resolve<IAddCommand>();
            command.Path = path;
            command.Luid = luid;
            command.ApiName = apiName;
            return command;
        }

        public IRemoveByPathCommand RemoveByPathCommand(string path)
        {
            var command = IoCContainer.Resolve<IRemoveByPathCommand>();
            command.Path = path;
            return command;
        }

        /// <summary>
        /// If the luid is not stored, this query's Execute returns null rather than a path.
        /// </summary>
        public IPathFromLuidQuery PathFromLuidQuery(string luid)
        {
            var query = IoCContainer.Resolve<IPathFromLuidQuery>();
            query.Luid = luid;
            return query;
        }

        public IIsMultifolderQuery IsMultifolderQuery(string path)
        {
            var query = IoCContainer.Resolve<IIsMultifolderQuery>();
            query.Path = path;
            return query;
            
        }

        public IGetMultifolderRootLuidsQuery GetMultifolderRootLuidsQuery() => IoCContainer.Resolve<IGetMultifolderRootLuidsQuery>();
        public IGetMultifolderRootPathsQuery MultifolderRootPaths() => IoCContainer.Resolve<IGetMultifolderRootPathsQuery>();

        public IContainsMultifolderQuery ContainsMultifolderQuery(string luid)
        {
            var query = IoCContainer.Resolve<IContainsMultifolderQuery>();
            query.Luid = luid;
            return query;
        }

        /// <summary>
        /// The remote path goes into the IByPath property, and ContainsApiPathQuery compares it
        /// with stored remote names.
        /// </summary>
        public IContainsApiPathQuery ContainsApiPathQuery(string apiPath)
        {
            var query = IoCContainer.Resolve<IContainsApiPathQuery>();
            query.Path = apiPath;
            return query;
        }

        public ISyncRunRootDataQuery SyncRunRootData() => IoCContainer.Resolve<ISyncRunRootDataQuery>();

        public IGetAllMultifoldersQuery AllMultifolders() => IoCContainer.Resolve<IGetAllMultifoldersQuery>();

        public IGetMultifolderCountQuery GetMultifolderCount() => IoCContainer.Resolve<IGetMultifolderCountQuery>();

        public IGetMultifolderNamesQuery GetMultifolderNamesQuery() => IoCContainer.Resolve<IGetMultifolderNamesQuery>();
    }
}
