using System;

namespace App.Core.BackupAndRestore
{
    /// <summary>
    /// Equality compares frequency and hour only; two schedules that differ only in the day of the
    /// week count as equal.
    /// </summary>
    public class ScheduleDefinition : IEquatable<ScheduleDefinition>
    {
        public ScheduleFrequency Frequency { get; set; } = ScheduleFrequency.Never;
        public int HourOfDay { get; set; }
        public DayOfWeek? DayOfWeek { get; set; }

        public bool Equals(ScheduleDefinition other)
        {
            return other != null
                   && Frequency == other.Frequency
                   && HourOfDay == other.HourOfDay;
        }
    }
}
