/*
 * Declares the command and query contracts for multifolder data access and the two factories that
 * hand them out. Commands return nothing, while queries return a typed result from Execute.
 * Parameters pass through the setter-only IByPath and IByLuid properties, which the factory fills
 * in before the caller runs Execute. The read-only factory exposes only queries, and the full
 * factory adds the commands that change the database.
 */
using Autofac;
using Common.IoC;
using MultifolderFeature.Common.DB;
using MultifolderFeature.Common.Model;

namespace MultifolderFeature.Common.DataAccess
{
    public interface IMultifolderCommand 
    { 
        void Execute();
    }

    /// <summary>
    /// T is covariant, so a query with a derived result type can be used where one with a base
    /// result type is expected.
    /// </summary>
    public interface IMultifolderQuery<out T>
    {
        T Execute();
    }

    public interface IMultifolderDataAccessFactory : IMultifolderReadonlyDataAccessFactory
    {
        IInitializeDatabaseCommand InitializeDatabase();
        IDisposeConnectionCommand DisposeConnection();
        IAddCommand Add(string luid, string path, string apiName);
        IRemoveByPathCommand RemoveByPathCommand(string path);
    }

    public interface IMultifolderReadonlyDataAccessFactory
    {
        IIsMultifolderQuery IsMultifolderQuery(string path);
        IPathFromLuidQuery PathFromLuidQuery(string luid);
        IGetMultifolderRootLuidsQuery GetMultifolderRootLuidsQuery();
        IGetMultifolderRootPathsQuery MultifolderRootPaths();
        IContainsMultifolderQuery ContainsMultifolderQuery(string luid);
        IGetMultifolderNamesQuery GetMultifolderNamesQuery();
        IContainsApiPathQuery ContainsApiPathQuery(string apiPath);
        ISyncRunRootDataQuery SyncRunRootData();
        IGetAllMultifoldersQuery AllMultifolders();
        IGetMultifolderCountQuery GetMultifolderCount();
    }

    public interface IAddCommand : IByPath, IByLuid, IMultifolderCommand
    {
        string ApiName { set; }
    }

    public interface IRemoveByPathCommand : IByPath, IMultifolderCommand { }
    public interface IInitializeDatabaseCommand : IMultifolderCommand { }
    public interface IDisposeConnectionCommand : IMultifolderCommand { }

    public interface IIsMultifolderQuery : IByPath, IMultifolderQuery<bool> { }
    /// <summary>
    /// Its Path holds a remote path and is matched against stored remote names, not local paths.
    /// </summary>
    public interface IContainsApiPathQuery : IByPath, IMultifolderQuery<bool> { }
    public interface IContainsMultifolderQuery : IByLuid, IMultifolderQuery<bool> { }
    public interface IPathFromLuidQuery : IByLuid, IMultifolderQuery<string> { }
    public interface IGetMultifolderRootLuidsQuery : IMultifolderQuery<List<string>> { }
    public interface IGetMultifolderRootPathsQuery : IMultifolderQuery<List<string>> { }
    public interface IGetMultifolderNamesQuery : IMultifolderQuery<IEnumerable<string>> { }
    public interface IGetAllMultifoldersQuery : IMultifolderQuery<IEnumerable<IMultifolder>> { }
    public interface IGetMultifolderCountQuery : IMultifolderQuery<int> { }
    public interface ISyncRunRootDataQuery : IMultifolderQuery<IList<Core.Sync.SyncRunRootData>> { }

    /// <summary>
    /// Only the setter is part of the contract; implementations choose whether to expose a getter.
    /// </summary>
    public interface IByPath { string Path { set; } }
    public interface IByLuid { string Luid { set; } }
}
