/*
 * Json.NET shape of one event in the iOS V0 backup JSON; it matches the Android event except for
 * the extra url key.
 */
using App.Core.BackupAndRestore.Calendars.Common;
using Newtonsoft.Json;

namespace App.Core.BackupAndRestore.Calendars.IOS.V0;

[JsonObject(MemberSerialization.OptIn)]
public class IosCalendarEvent
{
    [JsonProperty("id")] public string? Id { get; set; }
    [JsonProperty("title")] public string? Title { get; set; }

    /// <summary>
    /// Start and End are read and written through CalendarEventDateTimeConverter, and when the key
    /// is absent they keep the DateTime default.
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
    /// <summary>
    /// Url exists only in the iOS shape, because CommonCalendarEvent has no field for it.
    /// </summary>
    [JsonProperty("url")] public string? Url { get; set; }
    [JsonProperty("eventTimezone")] public string? EventTimezone { get; set; }
}
