/*
 * Event model without JSON attributes; it holds the fields that the Android and iOS event shapes
 * share and leaves out the iOS Url.
 */
namespace App.Core.BackupAndRestore.Calendars.Common;

public class CommonCalendarEvent
{
    public string? Id { get; set; }
    public string? Title { get; set; }
    public DateTime Start { get; set; }
    public DateTime End { get; set; }
    public bool AllDay { get; set; }
    public string? Recurrence { get; set; }
    public string? Note { get; set; }
    public string? Location { get; set; }
    public string? EventTimezone { get; set; }
}
