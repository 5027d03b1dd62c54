/*
 * Creates IThreadedTimer objects from a callback, a delay and an interval.
 */
using System;

namespace Common.Adapter
{
    public interface IThreadedTimerFactory
    {
        IThreadedTimer New(Action callback, TimeSpan delay, TimeSpan interval);
    }
}
