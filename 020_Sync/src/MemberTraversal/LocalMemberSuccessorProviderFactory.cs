/*
 * Builds the local-side successor providers for the member walker. The walk-up provider only uses
 * the data store to find a parent by id, while the walk-down provider also gets the mapper to
 * convert stored children.
 */
using AutoMapper;
using Common.DB.Models;
using Sync.Persistence;

namespace Sync.MemberTraversal
{
    public class LocalMemberSuccessorProviderFactory: IWalkerSuccessorProviderFactory<LocalMember>
    {
        private readonly IMapper _mapper;
        private readonly ISyncDataStore _syncDataStore;

        public LocalMemberSuccessorProviderFactory(ISyncDataStore syncDataStore, IMapper mapper)
        {
            _syncDataStore = syncDataStore;
            _mapper = mapper;
        }

        /// <summary>
        /// Every call returns a new provider instance.
        /// </summary>
        public IWalkerSuccessorProvider<LocalMember> NewWalkUpSuccessorProvider()
        {
            return new LocalMemberWalkUpSuccessorProvider(_syncDataStore);
        }

        public IWalkerSuccessorProvider<LocalMember> NewWalkDownSuccessorProvider()
        {
            return new LocalMemberWalkDownSuccessorProvider(_syncDataStore, _mapper);
        }
    }
}
