/*
 * Raises ScheduledBackupRequested at the next daily or weekly backup moment taken from the backup
 * settings, using one injected timer. Initialize subscribes to settings changes and starts the
 * timer for Daily or Weekly, and Uninitialize unsubscribes and stops it. A frequency change starts
 * or stops the timer, and an hour or day change restarts it unless the frequency is Never. Each
 * start turns the gap between the next backup time and the current time into milliseconds. Each
 * elapse raises the event and restarts, so the timer is rearmed for the following slot.
 */
using Common.Adapter;
using ITimer = Common.Adapter.ITimer;
using System;
using System.ComponentModel;

namespace App.Core.BackupAndRestore
{
    public class AutomaticBackupScheduler : IAutomaticBackupScheduler
    {
        private readonly IBackupSettingsJson _backupSettings;

        private readonly IDateTimeFactory _dateTimeFactory;

        private readonly ITimer _timer;

        public event EventHandler ScheduledBackupRequested;

        public AutomaticBackupScheduler(
            ITimer timer,
            IBackupSettingsJson backupSettings,
            IDateTimeFactory dateTimeFactory)
        {
            _timer = timer;
            _backupSettings = backupSettings;
            _dateTimeFactory = dateTimeFactory;
            // The elapse handler is attached once for the object's lifetime, while the settings
            // handler is tied to Initialize and Uninitialize.
            _timer.Elapsed += TimerOnElapsed;
        }

        public void Restart()
        {
            Stop();
            Start();
        }

        public void Initialize()
        {
            _backupSettings.PropertyChanged += OnBackupSettingsPropertyChanged;

            // Never, and any value other than Daily or Weekly, leaves the timer idle here, whereas
            // Start itself would throw NotImplementedException for an unknown value.
            if(_backupSettings.ScheduleFrequency == ScheduleFrequency.Daily 
                || _backupSettings.ScheduleFrequency == ScheduleFrequency.Weekly)
                Start();
        }

        public void Uninitialize()
        {
            _backupSettings.PropertyChanged -= OnBackupSettingsPropertyChanged;

            Stop();
        }

        private void OnBackupSettingsPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            switch (propertyChangedEventArgs.PropertyName)
            {
                // nameof on these members gives the bare property name, such as
                // "ScheduleFrequency", so a case matches only when the settings object raises
                // exactly that name.
                case nameof(_backupSettings.ScheduleFrequency):
                    HandleScheduleFrequencyChanged();
                    break;

                case nameof(_backupSettings.ScheduledHourOfDay):
                case nameof(_backupSettings.ScheduledDayOfWeek):
                    HandleScheduledDateTimeChanged();
                    break;
            }
        }

        private void HandleScheduledDateTimeChanged()
        {
            var rescheduleRequired = _backupSettings.ScheduleFrequency != ScheduleFrequency.Never;

            if (rescheduleRequired)
                Restart();
        }

        private void HandleScheduleFrequencyChanged()
        {
            if (_backupSettings.ScheduleFrequency == ScheduleFrequency.Never)
                Stop();
            else
                Start();
        }

        public void Start()
        {
            switch (_backupSettings.ScheduleFrequency)
            {
                case ScheduleFrequency.Never:
                    break;

                case ScheduleFrequency.Daily:
                    var nextDailyTrigger = CalculateNextDailyTrigger();
                    _timer.Start(nextDailyTrigger.TotalMilliseconds);
                    break;

                case ScheduleFrequency.Weekly:
                    var nextWeeklyTrigger = CalculateNextWeeklyTrigger();
                    _timer.Start(nextWeeklyTrigger.TotalMilliseconds);
                    break;

                default:
                    throw new NotImplementedException();
            }
        }

        public void Stop()
        {
            _timer.Stop();
        }

        private TimeSpan CalculateNextDailyTrigger()
        {
            var scheduledTimeSpan = CalculateNextDailyBackupTime();
            // The delay is measured from a fresh read of Now; for example, a target of 09:00 read
            // at 08:15 gives 45 minutes, started as 2,700,000 milliseconds.
            var timespan = scheduledTimeSpan - _dateTimeFactory.Now.Instance;

            return timespan;
        }

        private TimeSpan CalculateNextWeeklyTrigger()
        {
            var scheduledTimeSpan = CalculateNextWeeklyBackupTime();
            var timespan = scheduledTimeSpan - _dateTimeFactory.Now.Instance;

            return timespan;
        }

        public DateTime CalculateNextDailyBackupTime()
        {
            var today = _dateTimeFactory.Today.Instance;
            var now = _dateTimeFactory.Now.Instance;
            var scheduleDateTime = today.AddHours(_backupSettings.ScheduledHourOfDay);
            
            // Using <= moves a backup that falls exactly on the scheduled hour to the next day:
            // with hour 9, at 09:00 or 10:30 the result is tomorrow 09:00, and at 08:59 it is
            // today 09:00.
            if(scheduleDateTime <= now)
                return scheduleDateTime.AddDays(1);

            return scheduleDateTime;
        }

        /// <summary>
        /// This returns the scheduled hour of the scheduled day. On the
        /// scheduled day itself, once that hour has passed, it gives the same day a week later. For
        /// example, on a Wednesday with Friday set, 2 days are added; with Wednesday set, 0 or 7 are
        /// added. A null day counts as Sunday.
        /// </summary>
        public DateTime CalculateNextWeeklyBackupTime()
        {
            var today = _dateTimeFactory.Today.Instance;
            var now = _dateTimeFactory.Now.Instance;
            var todayDayOfWeek = today.DayOfWeek;
            var backupDayOfWeek = _backupSettings.ScheduledDayOfWeek.GetValueOrDefault();
            // DayOfWeek runs from Sunday 0 to Saturday 6, so the wrap adds 7: today Saturday (6)
            // with Tuesday (2) set gives 7 + 2 - 6 = 3 days.
            var daysToAdd = backupDayOfWeek >= todayDayOfWeek
                ? backupDayOfWeek - todayDayOfWeek
                : 7 + backupDayOfWeek - todayDayOfWeek;
            var nextWeeklyBackupTime = today.AddDays(daysToAdd).AddHours(_backupSettings.ScheduledHourOfDay);

            if (nextWeeklyBackupTime <= now)
                return nextWeeklyBackupTime.AddDays(7);

            return nextWeeklyBackupTime;
        }

        private void TimerOnElapsed(object sender, System.Timers.ElapsedEventArgs elapsedEventArgs)
        {
            ScheduledBackupRequested?.Invoke(this, EventArgs.Empty);

            // Restarting after the event recomputes the next slot; because the times compare with
            // <=, a restart at or after the slot just served moves on to the next day or week.
            Restart();
        }
    }
}
