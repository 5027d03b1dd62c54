using System;

namespace NLog.Time
{
    /// <summary>
    /// System local time source (uses <see cref="DateTime.Now"/>).
    /// </summary>
    [TimeSource("AccurateLocal")]
    public class AccurateLocalTimeSource : TimeSource
    {
        /// <summary>
        /// Gets this instance's local time.
        /// </summary>
        public override DateTime Time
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
