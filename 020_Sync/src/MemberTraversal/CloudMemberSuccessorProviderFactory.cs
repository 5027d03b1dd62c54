/*
 * Builds the cloud-side successor providers for the member walker. The walk-up provider only needs
 * the data store to look up a parent, while the walk-down provider also gets the mapper to convert
 * stored children.
 */
using AutoMapper;
using Common.DB.Models;
using Sync.Persistence;

namespace Sync.MemberTraversal
{
    public class CloudMemberSuccessorProviderFactory: IWalkerSuccessorProviderFactory<CloudMember>
    {
        private readonly IMapper _mapper;
        private readonly ISyncDataStore _syncDataStore;

        public CloudMemberSuccessorProviderFactory(ISyncDataStore syncDataStore,IMapper mapper)
        {
            _syncDataStore = syncDataStore;
            _mapper = mapper;
        }

        /// <summary>
        /// Every call returns a new provider instance.
        /// </summary>
        public IWalkerSuccessorProvider<CloudMember> NewWalkUpSuccessorProvider()
        {
            return new CloudMemberWalkUpSuccesorProvider(_syncDataStore);
        }

        public IWalkerSuccessorProvider<CloudMember> NewWalkDownSuccessorProvider()
        {
            return new CloudMemberWalkDownSuccessorProvider(_syncDataStore, _mapper);
        }
    }
}
