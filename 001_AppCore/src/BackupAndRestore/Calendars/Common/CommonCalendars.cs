/*
 * Common calendar root, with the same bytes, count and calendars fields as both platform roots.
 */
namespace App.Core.BackupAndRestore.Calendars.Common;

public class CommonCalendars
{
    public long Bytes { get; set; }
    public int Count { get; set; }
    public IEnumerable<CommonCalendar>? Calendars { get; set; }
}
