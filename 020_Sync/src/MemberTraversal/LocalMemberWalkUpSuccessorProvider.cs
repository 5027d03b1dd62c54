/*
 * Supplies the parent of a local member for an upward walk, looked up in the sync data store by
 * ParentId.
 */
using System.Collections.Generic;
using System.Threading;
using Common.DB.Models;
using Sync.Persistence;

namespace Sync.MemberTraversal
{
    public class LocalMemberWalkUpSuccessorProvider : IWalkerSuccessorProvider<LocalMember>
    {
        private readonly ISyncDataStore _syncDataStore;

        public LocalMemberWalkUpSuccessorProvider(ISyncDataStore syncDataStore)
        {
            _syncDataStore = syncDataStore;
        }

        public IReadOnlyCollection<LocalMember> GetSuccessorsOf(LocalMember current, CancellationToken cancellationToken)
        {
            if (current != null)
            {
                // Only a member with a ParentId gets a one-element list holding the lookup result;
                // a null member or a member without a ParentId gets an empty list.
                if (current.ParentId.HasValue)
                {
                    return new List<LocalMember> { _syncDataStore.FindLocalById(current.ParentId.Value) };
                }
            }

            return new List<LocalMember>();
        }
    }
}
