/*
 * Json.NET shape of one event in the Android V0 backup JSON, with the same fields as
 * CommonCalendarEvent.
 */
using App.Core.BackupAndRestore.Calendars.Common;
using Newtonsoft.Json;

namespace App.Core.BackupAndRestore.Calendars.Android.V0;

[JsonObject(MemberSerialization.OptIn)]
public class AndroidCalendarEvent
{
    [JsonProperty("id")] public string? Id { get; set; }
    [JsonProperty("title")] public string? Title { get; set; }

    /// <summary>
    /// Start and End go through CalendarEventDateTimeConverter instead of Json.NET's default date
    /// handling; if the key is missing, the DateTime keeps its default value.
    /// </summary>
    [JsonProperty("start")]
    [JsonConverter(typeof(CalendarEventDateTimeConverter))]
    public DateTime Start { get; set; }

    [JsonProperty("end")]
    [JsonConverter(typeof(CalendarEventDateTimeConverter))]
    public DateTime End { get; set; }

    [JsonProperty("allDay")] public bool AllDay { get; set; }
    [JsonProperty("recurrence")] public string? Recurrence { get; set; }
    [JsonProperty("note")] public string? Note { get; set; }
    [JsonProperty("location")] public string? Location { get; set; }
    [JsonProperty("eventTimezone")] public string? EventTimezone { get; set; }
}
