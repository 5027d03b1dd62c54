using System;

namespace NLog.Time
{
    /// <summary>
    /// Fast UTC time source that is updated once per tick.
    /// </summary>
    [TimeSource("FastUTC")]
    public class FastUtcTimeSource : CachedTimeSource
    {
        /// <summary>
        /// Gets the actual time represented by this instance.
        /// </summary>
        protected override DateTime FreshTime
        {
            get
            {
                return DateTime.UtcNow;
            }
        }

        /// <summary>
        /// Converts the given system time into UTC.
        /// </summary>
        /// <param name="systemTime">System time to convert.</param>
        /// <returns>The converted UTC time.</returns>
        public override DateTime FromSystemTime(DateTime systemTime)
        {
            return systemTime.ToUniversalTime();
        }
    }
}
