/*
 * Walks a graph depth first from a start node and reports each visit to a listener. For every node
 * it asks the successor provider for the children, calls the listener's Enter, recurses into each
 * child in order, then calls Exit with the same children. For a root A with children B and C, the
 * calls are Enter A, Enter B, Exit B, Enter C, Exit C, Exit A. Cancellation is checked before each
 * provider and listener call.
 */
using System.Collections.Generic;
using System.Threading;

namespace Sync.MemberTraversal
{
    public class DepthFirstWalker<T> : IWalker<T> where T : class
    {
        public void Walk(T start, CancellationToken cancellationToken, IWalkerSuccessorProvider<T> successorProvider,
            Synchronization.IWalkerListener<T> walkerListener)
        {
            // The root gets a default predecessor, null for this reference type.
            Walk(start, default, cancellationToken, successorProvider, walkerListener);
        }

        private static void Walk(T start, T? predecessor, CancellationToken ct,
            IWalkerSuccessorProvider<T> successorProvider, Synchronization.IWalkerListener<T> walkerListener)
        {
            // Fetched once per node and passed to both Enter and Exit, so the listener sees the
            // same set in both calls.
            var successorsWithoutAlreadyProcessed = GetSuccessors(start, successorProvider, ct);

            Enter(start, predecessor, walkerListener, successorsWithoutAlreadyProcessed, ct);

            foreach (var succ in successorsWithoutAlreadyProcessed)
            {
                // Recursion depth equals the length of the current path, so very deep graphs use a
                // matching amount of stack.
                try
                {
                    // A SkipNodeException from a child's subtree ends that child early, and the
                    // child gets no Exit if it was thrown before its own Exit ran, while its later
                    // siblings are still walked. At the root it is not caught and leaves Walk.
                    Walk(succ, start, ct, successorProvider, walkerListener);
                }
                catch (SkipNodeException)
                {
                }
            }

            Exit(start, predecessor, walkerListener, successorsWithoutAlreadyProcessed, ct);
        }

        private static IReadOnlyCollection<T> GetSuccessors(T start,
            IWalkerSuccessorProvider<T> successorProvider, CancellationToken ct)
        {
            ct.ThrowIfCancellationRequested();
            return successorProvider.GetSuccessorsOf(start, ct);
        }

        private static void Enter(T start, T? predecessor, Synchronization.IWalkerListener<T> walkerListener,
            IReadOnlyCollection<T> successorsWithoutAlreadyProcessed, CancellationToken ct)
        {
            ct.ThrowIfCancellationRequested();
            walkerListener.Enter(start, predecessor, successorsWithoutAlreadyProcessed, ct);
        }

        private static void Exit(T start, T? predecessor, Synchronization.IWalkerListener<T> walkerListener,
            IReadOnlyCollection<T> successorsWithoutAlreadyProcessed, CancellationToken ct)
        {
            ct.ThrowIfCancellationRequested();
            walkerListener.Exit(start, predecessor, successorsWithoutAlreadyProcessed, ct);
        }
    }
}
