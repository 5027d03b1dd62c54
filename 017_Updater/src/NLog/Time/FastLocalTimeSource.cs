using System;

namespace NLog.Time
{
    /// <summary>
    /// Fast local time source that is updated once per tick.
    /// </summary>
    [TimeSource("FastLocal")]
    public class FastLocalTimeSource : CachedTimeSource
    {
        /// <summary>
        /// Gets the actual time represented by this instance.
        /// </summary>
        protected override DateTime FreshTime
        {
            get
            {
                return DateTime.Now;
            }
        }

        /// <summary>
        /// Converts the given system time into local time.
        /// </summary>
        /// <param name="systemTime">System time to convert.</param>
        /// <returns>The converted local time.</returns>
        public override DateTime FromSystemTime(DateTime systemTime)
        {
            return systemTime.ToLocalTime();
        }
    }
}
