/*
 * Calendar model without JSON attributes; unlike AndroidCalendar it has no account name.
 */
namespace App.Core.BackupAndRestore.Calendars.Common;

public class CommonCalendar
{
    public string? Id { get; set; }
    public string? Title { get; set; }
    public IEnumerable<CommonCalendarEvent>? Events { get; set; }
}
