using AutoMapper;
using Common.DB.Models;
using Sync.Persistence;

namespace Sync.MemberTraversal
{
    /// <summary>
    /// Keeps the store and mapper for producing the children of a local member when walking down.
    /// </summary>
    public class LocalMemberWalkDownSuccessorProvider : IWalkerSuccessorProvider<LocalMember>
    {
        private readonly IMapper _mapper;
        private readonly ISyncDataStore _syncDataStore;

        public LocalMemberWalkDownSuccessorProvider(ISyncDataStore syncDataStore, IMapper mapper)
        {
            _syncDataStore = syncDataStore;
            _mapper = mapper;
        }
    }
}
