/*
 * Runs upward or downward traversals by handing the walker a successor provider from the factory,
 * together with the start member, cancellation token and listener. The direction depends only on
 * which provider is requested, and the same walker serves both directions.
 */
using System.Collections.Generic;
using System.Threading;
using Common.DB.Models.BaseModels;
using Sync.Synchronization;

namespace Sync.MemberTraversal
{
    public class MemberWalker<TMember> : IMemberWalker<TMember> where TMember : BaseMember
    {
        private readonly IWalker<TMember> _walker;
        private readonly IWalkerSuccessorProviderFactory<TMember> _walkerSuccessorProviderFactory;

        public MemberWalker(IWalker<TMember> walker,
            IWalkerSuccessorProviderFactory<TMember> walkerSuccessorProviderFactory)
        {
            _walker = walker;
            _walkerSuccessorProviderFactory = walkerSuccessorProviderFactory;
        }

        public void WalkUp(TMember startMember, CancellationToken ct, IWalkerListener<TMember> walkerListener)
        {
            // A fresh provider is requested for every walk, so walks never share a provider
            // instance.
            IWalkerSuccessorProvider<TMember> walkUpSuccessorProvider =
                _walkerSuccessorProviderFactory.NewWalkUpSuccessorProvider();
            _walker.Walk(startMember, ct, walkUpSuccessorProvider, walkerListener);
        }

        public void WalkUp(IList<TMember> startMembers, CancellationToken ct, IWalkerListener<TMember> walkerListener)
        {
            // Each start member gets its own walk, in list order, with the same listener. The loop
            // does not check ct itself and only passes it on.
            foreach (TMember startMember in startMembers)
            {
                WalkUp(startMember, ct, walkerListener);
            }
        }

        public void WalkDown(TMember startMember, CancellationToken ct, IWalkerListener<TMember> walkerListener)
        {
            IWalkerSuccessorProvider<TMember> walkDownSuccessorProvider =
                _walkerSuccessorProviderFactory.NewWalkDownSuccessorProvider();
            _walker.Walk(startMember, ct, walkDownSuccessorProvider, walkerListener);
        }
    }
}
