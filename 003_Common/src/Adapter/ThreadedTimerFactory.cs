using System;
using System.Threading;

namespace Common.Adapter;

public class ThreadedTimerFactory : IThreadedTimerFactory
{
    /// <summary>
    /// The callback first runs after delay, then every interval, on a pool thread.
    /// </summary>
    public IThreadedTimer New(Action callback, TimeSpan delay, TimeSpan interval) =>
        new ThreadedTimerAdapter(new Timer(_ => callback(), null, delay, interval));
}

public class ThreadedTimerAdapter : IThreadedTimer
{
    private readonly Timer _timer;

    public ThreadedTimerAdapter(Timer timer)
    {
        _timer = timer;
    }

    public void Dispose() => _timer.Dispose();
}
