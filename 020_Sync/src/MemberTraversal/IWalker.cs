/*
 * Declares a generic walk from a start item, with a successor provider and a listener passed in.
 */
using System.Threading;
using Sync.Synchronization;

namespace Sync.MemberTraversal;

public interface IWalker<T>
{
    void Walk(T start, CancellationToken cancellationToken, IWalkerSuccessorProvider<T> successorProvider,
        IWalkerListener<T> walkerListener);
}
