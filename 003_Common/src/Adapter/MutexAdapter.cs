/*
 * Wraps a Mutex; only the thread that acquired it through WaitOne may call ReleaseMutex.
 */
using System.Threading;

namespace Common.Adapter;

public class MutexAdapter : IMutex
{
    private readonly Mutex _mutex;

    public MutexAdapter(Mutex mutex)
    {
        this._mutex = mutex;
    }

    public void WaitOne()
    {
        _mutex.WaitOne();
    }

    public void ReleaseMutex()
    {
        _mutex.ReleaseMutex();
    }
}
