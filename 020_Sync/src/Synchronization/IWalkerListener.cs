/*
 * Callbacks for a walk over T: Enter and Exit each get the current node, its predecessor, its
 * successors and a cancellation token.
 */
using System.Collections.Generic;
using System.Threading;
using Common.DB.Models;

namespace Sync.Synchronization
{
    public interface IWalkerListener<T>
    {
        void Enter(T current, T predecessor, IReadOnlyCollection<T> successors, CancellationToken cancellationToken);
        void Exit(T current, T predecessor, IReadOnlyCollection<T> successors, CancellationToken cancellationToken);
    }
}
