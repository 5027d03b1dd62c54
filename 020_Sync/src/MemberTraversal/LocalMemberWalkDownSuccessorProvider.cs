/*
 * Supplies the children of a local member for a downward walk, querying the sync data store by the
 * member's Id and returning them as a list.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using AutoMapper;
using Common.DB.Models;
using Sync.Persistence;

namespace Sync.MemberTraversal
{
    public class LocalMemberWalkDownSuccessorProvider : IWalkerSuccessorProvider<LocalMember>
    {
        private readonly IMapper _mapper;
        private readonly ISyncDataStore _syncDataStore;

        public LocalMemberWalkDownSuccessorProvider(ISyncDataStore syncDataStore, IMapper mapper)
        {
            _syncDataStore = syncDataStore;
            _mapper = mapper;
        }

        /// <summary>
        /// current must be non-null, since its Id is read without a check.
        /// </summary>
        public IReadOnlyCollection<LocalMember> GetSuccessorsOf(LocalMember current, CancellationToken cancellationToken)
        {
            // As on the cloud side, each stored child is mapped into a new LocalMember.
            return _syncDataStore.GetLocalChildrenById(current.Id).Select(member => _mapper.Map<LocalMember>(member)).ToList();
        }
    }
}
