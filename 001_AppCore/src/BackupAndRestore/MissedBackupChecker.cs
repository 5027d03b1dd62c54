/*
 * Decides whether a scheduled backup came due after the last restore started: it rebuilds the
 * first daily or weekly trigger after that start from the saved schedule and compares it with the
 * current time.
 */
using App.Core.BackupAndRestore.StateMachine;
using Common.Adapter;

namespace App.Core.BackupAndRestore
{
    /// <summary>
    /// Works out the first trigger after the last restore's start the way AutomaticBackupScheduler
    /// sets its timer: daily at the scheduled hour, weekly at that hour of the scheduled day.
    /// </summary>
    public class MissedBackupChecker : IMissedBackupChecker
    {
        private readonly IBackupSettingsJson _settings;
        private readonly StateMachineInfo _info;
        private readonly IDateTimeFactory _dateTimeFactory;

        public MissedBackupChecker(IBackupSettingsJson settings, StateMachineInfo info, IDateTimeFactory dateTimeFactory)
        {
            _settings = settings;
            _info = info;
            _dateTimeFactory = dateTimeFactory;
        }

        public bool BackupWasMissed()
        {
            if (_info.LastRestoreStart == null) return false;

            var start = _info.LastRestoreStart.Instance;
            DateTime trigger;
            switch (_settings.ScheduleFrequency)
            {
                case ScheduleFrequency.Daily:
                    trigger = start.Date.AddHours(_settings.ScheduledHourOfDay);
                    // A trigger at or before the start moves on a day: with a start at 14:30, hour
                    // 9 gives 9:00 the next day, while hour 20 gives 20:00 the same day.
                    if (trigger <= start) trigger = trigger.AddDays(1);
                    break;
                case ScheduleFrequency.Weekly:
                    // Days forward to the scheduled weekday, with 7 added so the result is never
                    // negative: a Friday (5) start with a Monday (1) schedule gives (7+1-5)%7 = 3.
                    var days = (7 + _settings.ScheduledDayOfWeek.GetValueOrDefault() - start.DayOfWeek) % 7;
                    trigger = start.Date.AddDays(days).AddHours(_settings.ScheduledHourOfDay);
                    if (trigger <= start) trigger = trigger.AddDays(7);
                    break;
                default:
                    return false;
            }

            return trigger <= _dateTimeFactory.Now.Instance;
        }
    }
}
