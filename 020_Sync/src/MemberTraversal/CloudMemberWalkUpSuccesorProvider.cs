/*
 * Supplies at most one successor, the parent of a cloud member, for an upward walk; the parent is
 * looked up in the sync data store by ParentPid.
 */
using System.Collections.Generic;
using System.Threading;
using Common.DB.Models;
using Sync.Persistence;

namespace Sync.MemberTraversal
{
    public class CloudMemberWalkUpSuccesorProvider : IWalkerSuccessorProvider<CloudMember>
    {
        private readonly ISyncDataStore _syncDataStore;

        public CloudMemberWalkUpSuccesorProvider(ISyncDataStore syncDataStore)
        {
            _syncDataStore = syncDataStore;
        }

        public IReadOnlyCollection<CloudMember> GetSuccessorsOf(CloudMember current, CancellationToken cancellationToken)
        {
            List<CloudMember> successors = new List<CloudMember>();
            // A null member or one without a parent returns an empty list without querying the
            // store.
            if (current == null || !current.HasParent)
            {
                return successors;
            }
            CloudMember parentOf = GetParentOf(current);
            // If the lookup returns null, the list stays empty, so callers never receive a null
            // entry.
            if (parentOf != null)
            {
                successors.Add(parentOf);
            }
            return successors;
        }

        private CloudMember GetParentOf(CloudMember cloudMember)
        {
            return _syncDataStore.FindCloudByPid(cloudMember.ParentPid);
        }
    }
}
