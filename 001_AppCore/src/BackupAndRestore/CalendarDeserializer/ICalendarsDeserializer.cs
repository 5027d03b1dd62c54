/*
 * Contract that parses one serialized calendars string into the common calendar model, whatever
 * platform produced it.
 */
using App.Core.BackupAndRestore.Calendars.Common;
using Common.Infrastructure;

namespace App.Core.BackupAndRestore.CalendarDeserializer
{
    [NoIocRegistrationRequired]
    public interface ICalendarsDeserializer
    {
        CommonCalendars DeserializeCalendars(string serializedCalendars);
    }
}
