namespace Sync.Persistence;

// ReSharper disable once InconsistentNaming
public interface ISyncDataStoreUtilityFactory
{
    /// <summary>
    /// Each unit of work and each initializer is bound to the member graph passed in.
    /// </summary>
    IMemberGraph CreateMemberGraph();
    IUnitOfWork CreateUnitOfWork(IMemberGraph memberGraph);
    ISyncDataStoreInitializer CreateSyncDataStoreInitializer(IMemberGraph memberGraph);
    /// <summary>
    /// Should only be used in tests. Will throw an exception if the plain static db is not available.
    /// </summary>
    ILocalMemberRepository CreateLocalMemberRepository();
}
