/*
 * Wraps a System.Timers.Timer that the adapter owns; Dispose releases it.
 */
using System.Timers;
using Timer = System.Timers.Timer;

namespace Common.Adapter;

public class TimerAdapter : ITimer
{
    private readonly Timer _timer;

    public TimerAdapter() : this(new Timer())
    {
    }

    public TimerAdapter(Timer timer)
    {
        _timer = timer;
    }

    public bool Enabled => _timer.Enabled;

    public void Start() => _timer.Start();

    public void Start(double interval)
    {
        // The interval is set before Start so the first tick already uses it; it must be greater
        // than zero or the timer throws.
        _timer.Interval = interval;
        _timer.Start();
    }

    public void Start(double interval, bool autoReset)
    {
        _timer.AutoReset = autoReset;
        Start(interval);
    }

    public void Stop() => _timer.Stop();

    public event ElapsedEventHandler Elapsed
    {
        add => _timer.Elapsed += value;
        remove => _timer.Elapsed -= value;
    }

    public void Dispose() => _timer.Dispose();
}
