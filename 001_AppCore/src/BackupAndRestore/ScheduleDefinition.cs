/*
 * Holds a backup schedule as a frequency that defaults to Never, an hour of day and an optional
 * weekday; BackupSettings.Copy copies it field by field.
 */
using System;

namespace App.Core.BackupAndRestore
{
    /// <summary>
    /// Equality compares frequency, hour and day of the week.
    /// </summary>
    public class ScheduleDefinition : IEquatable<ScheduleDefinition>
    {
        public ScheduleFrequency Frequency { get; set; } = ScheduleFrequency.Never;
        public int HourOfDay { get; set; }
        /// <summary>
        /// Null when no weekday is set, which is the default.
        /// </summary>
        public DayOfWeek? DayOfWeek { get; set; }

        public bool Equals(ScheduleDefinition other)
        {
            return other != null
                   && Frequency == other.Frequency
                   && HourOfDay == other.HourOfDay
                   && DayOfWeek == other.DayOfWeek;
        }
    }
}
