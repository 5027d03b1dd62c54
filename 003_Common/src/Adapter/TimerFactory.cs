/*
 * Creates System.Timers timers behind ITimer, with either the framework's default interval or the
 * one given in milliseconds.
 */
using System.Timers;
using Timer = System.Timers.Timer;

namespace Common.Adapter;

public class TimerFactory : ITimerFactory
{
    public ITimer New() => new TimerAdapter(new Timer());

    public ITimer New(double interval) => new TimerAdapter(new Timer(interval));
}
