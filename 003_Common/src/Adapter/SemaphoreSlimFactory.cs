/*
 * Hands out SemaphoreSlim instances behind ISemaphoreSlim, one new semaphore per
 * CreateSemaphoreSlim call, so callers that share a lock must share the returned object.
 */
using System.Threading;
using System.Threading.Tasks;

namespace Common.Adapter;

public class SemaphoreSlimFactory : ISemaphoreSlimFactory
{
    /// <summary>
    /// No maximum count is given, so Release calls can raise the count above initialCount.
    /// </summary>
    public ISemaphoreSlim CreateSemaphoreSlim(int initialCount) => new SemaphoreSlimAdapter(new SemaphoreSlim(initialCount));
}

public class SemaphoreSlimAdapter : ISemaphoreSlim
{
    private readonly SemaphoreSlim _semaphoreSlim;

    public SemaphoreSlimAdapter(SemaphoreSlim semaphoreSlim)
    {
        _semaphoreSlim = semaphoreSlim;
    }

    public void Wait() => _semaphoreSlim.Wait();

    public void Release() => _semaphoreSlim.Release();

    public Task WaitAsync() => _semaphoreSlim.WaitAsync();

    public void Dispose() => _semaphoreSlim.Dispose();
}
