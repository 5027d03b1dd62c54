/*
 * Declares how Android V0 calendar data is turned into the platform-neutral calendar model that
 * the rest of backup and restore shares.
 */
using App.Core.BackupAndRestore.Calendars.Android.V0;
using App.Core.BackupAndRestore.Calendars.Common;
using Common.Infrastructure;

namespace App.Core.BackupAndRestore.CalendarDeserializer.Android.V0
{
    [NoIocRegistrationRequired]
    public interface IAndroidCalendarMapper
    {
        CommonCalendars Map(AndroidCalendars androidCalendars);
    }
}
