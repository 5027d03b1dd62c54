/*
 * Owns a ManualResetEventSlim created with the given initial state; threads block in Wait until
 * Set opens it.
 */
using System;
using System.Threading;

namespace Common.Adapter;

// This exists to make Unit Testing possible
public class ManualResetEventSlimAdapter : IManualResetEventSlim
{
    private readonly ManualResetEventSlim _manualResetEventSlim;

    public ManualResetEventSlimAdapter(bool initialState)
    {
        _manualResetEventSlim = new ManualResetEventSlim(initialState);
    }

    public bool IsSet => _manualResetEventSlim.IsSet;

    public void Wait()
    {
        _manualResetEventSlim.Wait();
    }

    public bool Wait(int millisecondsTimeout)
    {
        // Returns false if the timeout elapses before the event is set; -1 waits without limit.
        return _manualResetEventSlim.Wait(millisecondsTimeout);
    }

    public void Set()
    {
        _manualResetEventSlim.Set();
    }

    public void Dispose()
    {
        // Once disposed, the event's other members must not be called.
        _manualResetEventSlim.Dispose();
        GC.SuppressFinalize(this);
    }
}
