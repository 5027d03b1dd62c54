/*
 * Captures the calling thread's SynchronizationContext behind ISynchronizationContext so that work
 * can later be posted back to it.
 */
using System.Threading;

namespace Common.Adapter;

public class SynchronizationContextFactory : ISynchronizationContextFactory
{
    /// <summary>
    /// The calling thread's context; null when it has none.
    /// </summary>
    public ISynchronizationContext Current =>
        SynchronizationContext.Current is { } context ? new SynchronizationContextAdapter(context) : null;
}

public class SynchronizationContextAdapter : ISynchronizationContext
{
    /// <summary>
    /// Fixed at capture, so posts go to the context that was current when Current was read,
    /// whichever thread later calls Post.
    /// </summary>
    private readonly SynchronizationContext _context;

    public SynchronizationContextAdapter(SynchronizationContext context)
    {
        _context = context;
    }

    /// <summary>
    /// Queues the callback on the context and returns without waiting for it to run.
    /// </summary>
    public void Post(SendOrPostCallback d, object state) => _context.Post(d, state);
}
