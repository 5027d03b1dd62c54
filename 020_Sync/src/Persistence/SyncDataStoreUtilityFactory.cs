/*
 * Builds the persistence objects for a sync run on connections taken from the sync database
 * connection manager. A unit of work layers the given member graph under a buffer and a constraint
 * wrapper, and its transaction flushes that buffer on commit. Repositories are built on the
 * connection obtained at call time, and the initializer's other services are resolved from the IoC
 * container.
 */
using Core.DB;
using Sync.Persistence.MemberBuffer;
using Common.IoC;
using Sync.MultifolderInterfaces;
using Sync.Services;

namespace Sync.Persistence;

public class SyncDataStoreUtilityFactory : ISyncDataStoreUtilityFactory
{
    private readonly ISyncDbConnectionManager _dbConnectionManager;

    public SyncDataStoreUtilityFactory(ISyncDbConnectionManager dbConnectionManager)
    {
        _dbConnectionManager = dbConnectionManager;
    }
    
    public IMemberGraph CreateMemberGraph()
    {
        return new MemberGraph();
    }

    public IUnitOfWork CreateUnitOfWork(IMemberGraph memberGraph)
    {
        // The buffer collects changes made through this unit of work. The constrained graph wraps
        // the buffered one and is the graph that users of the unit of work see.
        var bufferedMemberGraph = new BufferedMemberGraph(memberGraph, new MemberBuffer.MemberBuffer());
        var constrainedMemberGraph = new ConstrainedMemberGraph(bufferedMemberGraph);

        var connection = _dbConnectionManager.Connection();
        // The transaction is given the buffered graph, not the constrained one, so Commit can save
        // the buffered changes into the underlying graph.
        var transaction = new Transaction(connection, bufferedMemberGraph);
        
        var localMemberRepository = new LocalMemberRepository(connection);
        var cloudMemberRepository = new CloudMemberRepository(connection);
        var containerRepository = new ContainerRepository(connection);
        
        return new UnitOfWork(transaction, localMemberRepository, cloudMemberRepository, containerRepository, constrainedMemberGraph);
    }
    
    public ISyncDataStoreInitializer CreateSyncDataStoreInitializer(IMemberGraph memberGraph)
    {
        var connection = _dbConnectionManager.Connection();
        var localMemberRepository = new LocalMemberRepository(connection);
        var cloudMemberRepository = new CloudMemberRepository(connection);
        var containerRepository = new ContainerRepository(connection);
        var multifolderFeatureSyncContext = IoCContainer.Resolve<IMultifolderFeatureSyncContext>();     
        var subscriptionService = IoCContainer.Resolve<ISubscriptionService>(); 
        var logger = IoCContainer.Resolve<Common.Logging.ILogger>();
        
        return new SyncDataStoreInitializer(memberGraph,
            localMemberRepository, 
            cloudMemberRepository, 
            containerRepository, 
            multifolderFeatureSyncContext,
            subscriptionService,
            logger
        );
    }
    
    public ILocalMemberRepository CreateLocalMemberRepository()
    {
        var connection = _dbConnectionManager.Connection();
        return new LocalMemberRepository(connection);
    }
}
