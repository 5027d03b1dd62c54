using System;

namespace NLog.Time
{
    /// <summary>
    /// Base class for time sources that cache the time value once per system tick.
    /// </summary>
    public abstract class CachedTimeSource : TimeSource
    {
        /// <summary>
        /// The first call sees a tick count that differs from this start value, so it reads the
        /// clock fresh.
        /// </summary>
        private int _lastTicks = -1;
        private DateTime _lastTime = DateTime.MinValue;

        /// <summary>
        /// Gets the cached time, refreshed when the system tick count changes.
        /// </summary>
        public override DateTime Time
        {
            get
            {
                int ticks = Environment.TickCount;
                if (ticks == _lastTicks)
                {
                    return _lastTime;
                }

                // The fresh time is read before the tick is stored, so the cached pair always
                // matches.
                DateTime now = FreshTime;
                _lastTicks = ticks;
                _lastTime = now;
                return now;
            }
        }

        /// <summary>
        /// Gets the actual time represented by this instance.
        /// </summary>
        protected abstract DateTime FreshTime { get; }
    }
}
