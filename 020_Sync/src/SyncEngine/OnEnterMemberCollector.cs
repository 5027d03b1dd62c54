/*
 * Collects each member that a walker enters and ignores exits. Members go into a set keyed by
 * BaseMemberEqualityComparer, so a member reached more than once is kept once. Members found in
 * ExcludedMembers are skipped, and a null ExcludedMembers excludes nothing.
 */
using System.Collections.Generic;
using System.Threading;
using Common.DB.Models.BaseModels;
using Sync.MemberTraversal;
using Sync.Synchronization;
using Sync.Synchronization.SyncEngine;

namespace Sync.SyncEngine
{
    public class OnEnterMemberCollector<TMember> : IMemberCollector<TMember>, IWalkerListener<TMember> where TMember : BaseMember
    {
        private readonly ICollection<TMember> _collectedMembers = new HashSet<TMember>(new BaseMemberEqualityComparer<TMember>());
        public ICollection<TMember> ExcludedMembers { get; set; }

        public void Enter(TMember current, TMember predecessor, IReadOnlyCollection<TMember> successors, CancellationToken cancellationToken)
        {
            Collect(current);
        }

        public void Exit(TMember current, TMember predecessor, IReadOnlyCollection<TMember> successors, CancellationToken cancellationToken)
        {
            // do nothing
        }

        public void Collect(TMember member)
        {
            // Contains uses the ExcludedMembers collection's own equality, which for a List is
            // default equality rather than BaseMemberEqualityComparer.
            if (ExcludedMembers?.Contains(member) == true)
            {
                return;
            }
            _collectedMembers.Add(member);
        }

        public ICollection<TMember> GetCollectedMembers()
        {
            // Returns the live set, so members collected later also show up in this reference.
            return _collectedMembers;
        }
    }
}
