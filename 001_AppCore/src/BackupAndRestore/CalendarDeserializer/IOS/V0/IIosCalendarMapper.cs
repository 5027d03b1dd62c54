/*
 * Contract that maps iOS V0 calendar data into the common calendar model, alongside the Android
 * mapper.
 */
using App.Core.BackupAndRestore.Calendars.Common;
using App.Core.BackupAndRestore.Calendars.IOS.V0;

namespace App.Core.BackupAndRestore.CalendarDeserializer.IOS.V0
{
    public interface IIosCalendarMapper
    {
        CommonCalendars Map(IosCalendars iosCalendars);
    }
}
