/*
 * Supplies the children of a cloud member for a downward walk, reading them from the sync data
 * store by the member's Pid and mapping each one to a CloudMember.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using AutoMapper;
using Common.DB.Models;
using Sync.Persistence;

namespace Sync.MemberTraversal
{
    public class CloudMemberWalkDownSuccessorProvider : IWalkerSuccessorProvider<CloudMember>
    {
        private readonly IMapper _mapper;
        private readonly ISyncDataStore _syncDataStore;

        public CloudMemberWalkDownSuccessorProvider(ISyncDataStore syncDataStore, IMapper mapper)
        {
            _syncDataStore = syncDataStore;
            _mapper = mapper;
        }

        public IReadOnlyCollection<CloudMember> GetSuccessorsOf(CloudMember current, CancellationToken cancellationToken)
        {
            // current must be non-null, as its Pid is read without a check.
            return _syncDataStore.GetCloudMembersByParentPid(current.Pid).Select(member => _mapper.Map<CloudMember>(member)).ToList();
        }
    }
}
