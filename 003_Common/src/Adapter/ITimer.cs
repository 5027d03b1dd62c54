/*
 * Wraps an elapsed-event timer that can start with an optional interval and auto-reset flag, stop,
 * and report Enabled.
 */
using System;
using System.Timers;

namespace Common.Adapter
{
    public interface ITimer : IDisposable
    {
        bool Enabled { get; }

        void Start();
        void Start(double interval);
        void Start(double interval, bool autoReset);
        void Stop();
        event ElapsedEventHandler Elapsed;
    }
}
