/*
 * Converts between an integer backup day code, cast to BackupDay, and the frequency plus optional
 * weekday pair that backup settings use. Map(int) yields Daily, or a Weekly result with its
 * weekday. Map(settings) goes the other way, returning the Daily code for daily schedules and a
 * weekday code otherwise.
 */
using System;

namespace App.Core.BackupAndRestore
{
    public class BackupConfigMapper : IBackupConfigMapper
    {
        public BackupConfigMapResult Map(int backupDay)
        {
            // The cast does not check range; any value that is neither Daily nor one of the seven
            // weekdays reaches MapToDayOfWeek and throws ArgumentOutOfRangeException.
            var scheduledDay = (BackupDay)backupDay;
            var result = new BackupConfigMapResult();

            if(scheduledDay == BackupDay.Daily)
            {
                result.ScheduleFrequency = ScheduleFrequency.Daily;
            }
            else
            {
                result.ScheduleFrequency = ScheduleFrequency.Weekly;
                result.ScheduledDayOfWeek = MapToDayOfWeek(scheduledDay);
            }

            return result;
        }

        public int Map(IBackupSettingsJson backupSettingsJson)
        {
            // Only Daily short-circuits; Never and Weekly both fall through to the weekday lookup,
            // so a Never schedule still yields a weekday code.
            if (backupSettingsJson.ScheduleFrequency == ScheduleFrequency.Daily)
                return (int)BackupDay.Daily;

            var scheduleDayOfWeek = GetScheduledDayOfWeek(backupSettingsJson.ScheduledDayOfWeek);

            return scheduleDayOfWeek;
        }

        private static int GetScheduledDayOfWeek(DayOfWeek? scheduledDayOfWeek)
        {
            // A missing weekday maps to the Daily code, so a Weekly schedule without a day comes
            // back through Map(int) as Daily.
            var dayOfWeek = scheduledDayOfWeek switch
            {
                null => (int)BackupDay.Daily,
                DayOfWeek.Monday => (int)BackupDay.Monday,
                DayOfWeek.Tuesday => (int)BackupDay.Tuesday,
                DayOfWeek.Wednesday => (int)BackupDay.Wednesday,
                DayOfWeek.Thursday => (int)BackupDay.Thursday,
                DayOfWeek.Friday => (int)BackupDay.Friday,
                DayOfWeek.Saturday => (int)BackupDay.Saturday,
                DayOfWeek.Sunday => (int)BackupDay.Sunday,
                _ => throw new ArgumentOutOfRangeException(nameof(scheduledDayOfWeek), scheduledDayOfWeek, null)
            };

            return dayOfWeek;
        }

        private static DayOfWeek? MapToDayOfWeek(BackupDay backupDay)
        {
            var dayOfWeek = backupDay switch
            {
                BackupDay.Monday => DayOfWeek.Monday,
                BackupDay.Tuesday => DayOfWeek.Tuesday,
                BackupDay.Wednesday => DayOfWeek.Wednesday,
                BackupDay.Thursday => DayOfWeek.Thursday,
                BackupDay.Friday => DayOfWeek.Friday,
                BackupDay.Saturday => DayOfWeek.Saturday,
                BackupDay.Sunday => DayOfWeek.Sunday,
                _ => throw new ArgumentOutOfRangeException(nameof(backupDay), backupDay, null)
            };

            return dayOfWeek;
        }
    }
    /// <summary>
    /// For a daily result ScheduledDayOfWeek stays null; it is set only on the Weekly branch.
    /// </summary>
    public class BackupConfigMapResult
    {
        public ScheduleFrequency ScheduleFrequency { get; set; }
        public DayOfWeek? ScheduledDayOfWeek { get; set; }
    }
}
