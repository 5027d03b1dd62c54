/*
 * Chooses the calendar deserializer that fits a given backup.
 */
namespace App.Core.BackupAndRestore.CalendarDeserializer
{
    public interface ICalendarsDeserializerFactory
    {
        ICalendarsDeserializer CreateCalendarDeserializer(Backup backup);
    }
}
