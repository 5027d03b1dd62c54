using System;
using NLog.Config;

namespace NLog.Time
{
    /// <summary>
    /// Represents a time source.
    /// </summary>
    [NLogConfigurationItem]
    public abstract class TimeSource
    {
        /// <summary>
        /// Until a configuration sets another source, log times come from the cached local clock.
        /// </summary>
        private static TimeSource _currentSource = new FastLocalTimeSource();

        /// <summary>
        /// Gets the actual time represented by this instance.
        /// </summary>
        public abstract DateTime Time { get; }

        /// <summary>
        /// Gets the current time source.
        /// </summary>
        /// <returns>The current time source.</returns>
        public static TimeSource Current
        {
            get
            {
                return _currentSource;
            }

            set
            {
                _currentSource = value;
            }
        }

        /// <summary>
        /// Converts the given system time into the form used by this time source.
        /// </summary>
        /// <param name="systemTime">System time to convert.</param>
        /// <returns>The converted time.</returns>
        public abstract DateTime FromSystemTime(DateTime systemTime);

        /// <summary>
        /// Returns a <see cref="System.String"/> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String"/> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            var attr = (TimeSourceAttribute)Attribute.GetCustomAttribute(GetType(), typeof(TimeSourceAttribute));

            if (attr != null)
            {
                return attr.Name + " (time source)";
            }

            return GetType().Name;
        }
    }
}
