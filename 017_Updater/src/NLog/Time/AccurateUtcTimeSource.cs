using System;

namespace NLog.Time
{
    /// <summary>
    /// System UTC time source (uses <see cref="DateTime.UtcNow"/>).
    /// </summary>
    [TimeSource("AccurateUTC")]
    public class AccurateUtcTimeSource : TimeSource
    {
        /// <summary>
        /// Gets the current UTC time.
        /// </summary>
        public override DateTime Time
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
